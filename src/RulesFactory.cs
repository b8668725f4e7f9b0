/*
 * Builds Rules instances from deployment configuration. The first GetInstance call reads the
 * implementation and observer class names, derives the wrapper type from the implementation name
 * and loads both types under a lock; later calls reuse the cached types. Each call then creates a
 * new wrapper, applies any host and port, initializes it with the caller's credentials and
 * attaches the one observer that all returned instances share. Failures other than BaseException
 * are logged and rethrown as RulesException.
 */
using BrariVan.Core.Configuration;
using BrariVan.Core.Credential;
using BrariVan.Framework.Component;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;
using System;
using System.Diagnostics;

namespace BrariVan.Core.Rules
{
    /// <summary>
    ///	Factory class for the <see cref="Rules"/> component.
    /// </summary>
    /// <roseuid>51B05C50037F</roseuid>
    public static class RulesFactory
    {
        /// <roseuid>51A7F4510255</roseuid>
        public static InstanceInformation GetInstanceInformation()
        {
            // Builds a throwaway instance with null credentials only to ask it for its instance
            // information, which the wrapper forwards to its delegator.
            return RulesFactory.GetInstance(null).GetInstanceInformation();
        }

        #region GetDefaults...

        /// <summary>
        /// Gets precreated instances of the Rules component.
        /// Takes into account the deployment mode of the environment.
        /// </summary>
        /// <param name="credentials">The credentials to be used in the call.</param>
        /// <returns><see cref="Rules"/> component instance.</returns>
        /// <roseuid>51A7F45100A1</roseuid>
        public static Rules GetInstance(SecurityCredentials credentials)
        {
            // Passes a null host and a zero port, so the host and port steps below are skipped and
            // the instance keeps its own values.
            return GetInstance(ComponentInstanceType.Remote, credentials, null, 0);
        }

        /// <summary>
        /// Gets precreated instance of the local Rules component.
        /// </summary>
        /// <param name="credentials">The credentials to be used in the call.</param>
        /// <param name="host">The host name to access the service at.</param>
        /// <param name="port">The host port number to access the service at.</param>
        /// <returns><see cref="Rules"/> component instance.</returns>
        /// <roseuid>51A7F451022F</roseuid>
        public static Rules GetInstance(SecurityCredentials credentials, string host, int port)
        {
            return GetInstance(ComponentInstanceType.Remote, credentials, host, port);
        }

        private static Rules GetInstance(ComponentInstanceType requestedInstanceType, SecurityCredentials credentials, string host, int port)
        {
            string requestedInstanceTypeName;
            Stopwatch stopWatch;
            string[] typeInfo;
            string typeName;

            Rules result = null;

            try
            {
                //Thread safe lazy initialization of the static class...
                if (!_isInitialized)
                {
                    lock (FactoryInitializationLock)
                    {
                        // Checked again inside the lock so that when two threads pass the outer
                        // test together only the first loads the types; if any step throws, the
                        // flag stays false and the next call retries from the start.
                        if (!_isInitialized)
                        {
                            InitializeDeploymentInformation();
                            if (ValueUtility.IsEmptyOrNullString(_wrapperImplementationClass))
                            {
                                throw new ConfigurationException(ConfigurationErrorCode.ConfigurationBoostrapError, "Implementation class not specified in configuration.");
                            }

                            requestedInstanceTypeName = ComponentInstanceType.Wrapper.ToString();
                            stopWatch = Log.TraceIn(Rules.ServiceLoggingCategory);
                            typeInfo = _wrapperImplementationClass.Split(',');
                            // Keeps the namespace of the configured class and only the first part
                            // after its comma, replacing the class name with Rules plus the
                            // wrapper type name; for example "Ns.Impl.SecureRules, Asm" becomes
                            // "Ns.Impl.RulesWrapper, Asm". A name with no dot or no comma throws
                            // here and is wrapped below as RulesException.
                            typeName = typeInfo[0].Substring(0, typeInfo[0].LastIndexOf(".")) + ".Rules" + requestedInstanceTypeName + "," + typeInfo[1];
                            _wrapperImplementationClassType = Type.GetType(typeName);
                            if (_wrapperImplementationClassType == null)
                            {
                                throw new ConfigurationException(ConfigurationErrorCode.ConfigurationBoostrapError, "Cannot load type: " + typeName);
                            }

                            // The observer is optional: with no observer class configured its type
                            // stays null and instances are returned without one.
                            if (ValueUtility.IsNotEmptyOrNullString(_observerClass))
                            {
                                _observerClassType = Type.GetType(_observerClass);
                                if (_observerClassType == null)
                                {
                                    throw new ConfigurationException(ConfigurationErrorCode.ConfigurationBoostrapError, "Cannot load type: " + _observerClass);
                                }
                            }

                            Log.TraceOut(Rules.ServiceLoggingCategory, stopWatch);
                            // Set last, so other threads skip the locked block only once both
                            // types are loaded.
                            _isInitialized = true;
                        }
                    }
                }

                if (_wrapperImplementationClassType != null)
                {
                    // A new wrapper is created on every call; only the loaded types and the
                    // observer are cached.
                    result = (Rules)Activator.CreateInstance(_wrapperImplementationClassType);
                    // Host is applied only when non-empty and port only when above zero.
                    if (ValueUtility.IsNotEmptyOrNullString(host))
                    {
                        result.Host = host;
                    }

                    if (port > 0)
                    {
                        result.Port = port;
                    }

                    // Credentials go in as the init data; the wrapper keeps them for every
                    // forwarded call and creates its delegator here, so the observer is attached
                    // only after that.
                    result.OnInit(credentials);

                    if (_observerClassType != null)
                    {
                        // One observer instance is created lazily and shared by every Rules
                        // instance this factory returns. The lock keeps two first calls from
                        // creating two observers.
                        lock (FactoryInitializationLock)
                        {
                            if (Observer == null)
                            {
                                Observer = (AbstractRulesObserver)Activator.CreateInstance(_observerClassType);
                            }
                        }

                        // Every instance gets the same observer object, so its hooks see calls
                        // from all instances.
                        result.Observer = Observer;
                    }
                }
            }
            catch (BaseException)
            {
                // Exceptions deriving from BaseException, which include RulesException, pass
                // through unchanged instead of being wrapped again.
                throw;
            }
            catch (Exception ex)
            {
                Log.Error(Rules.ServiceLoggingCategory, ex);
                // Any other failure, such as a type that cannot be created or a failed cast, is
                // logged and wrapped with ComponentInitializationError.
                throw new RulesException(ex, ErrorCode.ComponentInitializationError);
            }

            return result;
        }

        private static AbstractRulesObserver Observer
        {
            get
            {
                return _observer;
            }
            set
            {
                _observer = value;
            }
        }
        #endregion

        #region Deployment Information...

        private static void InitializeDeploymentInformation()
        {
            // The same ImplementationClass setting is read again by the wrapper's OnInit to create
            // its delegator, so one setting names both types.
            _wrapperImplementationClass = Rules.ConfigurationManager.DeploymentSpec.ImplementationClass;
            _observerClass = Rules.ConfigurationManager.DeploymentSpec.ObserverClass;
        }
        
        /// <summary>
        /// Guards both the one-time type loading and the creation of the shared observer.
        /// </summary>
        private static object FactoryInitializationLock = new object();
        private static bool _isInitialized = false;
        
        private static string _wrapperImplementationClass;
        private static Type _wrapperImplementationClassType;

        private static AbstractRulesObserver _observer;
        private static string _observerClass;
        private static Type _observerClassType;
        #endregion
    }
}
