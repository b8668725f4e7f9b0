using BrariVan.Framework.ErrorHandling;
using System;
using System.Runtime.Serialization;

namespace BrariVan.Core.Rules
{
    /// <summary>
    /// An exception thrown by the rules service code.
    /// </summary>
    /// <roseuid>51B05C500350</roseuid>
    [Serializable]
    public class RulesException : BaseException
    {
        /// <roseuid>51A7F4580038</roseuid>
        public RulesException() :
            base()
        {
        }

        /// <roseuid>51A7F45802EE</roseuid>
        public RulesException(ErrorCode code, params object[] parameters) :
            base(code, parameters)
        {
        }

        /// <roseuid>51A7F45900BC</roseuid>
        public RulesException(Exception wrappedException, ErrorCode code, params object[] parameters) :
            base(wrappedException, code, parameters)
        {
        }

        /// <roseuid>51A7F4590180</roseuid>
        public RulesException(Exception wrappedException) :
            base(wrappedException)
        {
        }

        /// <roseuid>51A7F4590244</roseuid>
        protected RulesException(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {
        }
    }
}
