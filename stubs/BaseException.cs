// Stand-in for the framework's base exception.
using System;
using System.Runtime.Serialization;

namespace BrariVan.Framework.ErrorHandling
{
    /// <summary>
    /// An exception that carries an error code; its message names the code and the parameters.
    /// </summary>
    [Serializable]
    public class BaseException : Exception
    {
        private ErrorCode _code;

        /// <summary>
        /// Creates an exception with no code.
        /// </summary>
        public BaseException()
        {
        }

        /// <summary>
        /// Creates an exception for a code and its parameters.
        /// </summary>
        public BaseException(ErrorCode code, params object[] parameters) :
            this(null, code, parameters)
        {
        }

        /// <summary>
        /// Creates an exception for a code and its parameters that wraps another exception.
        /// </summary>
        public BaseException(Exception wrappedException, ErrorCode code, params object[] parameters) :
            base(code + ": " + String.Join(", ", parameters ?? new object[0]), wrappedException)
        {
            _code = code;
        }

        /// <summary>
        /// Creates an exception that wraps another exception.
        /// </summary>
        public BaseException(Exception wrappedException) :
            base(wrappedException.Message, wrappedException)
        {
        }

        /// <summary>
        /// Creates an exception with a message of its own, for derived exceptions with other codes.
        /// </summary>
        protected BaseException(string message) :
            base(message)
        {
        }

        /// <summary>
        /// Restores a serialized exception.
        /// </summary>
        protected BaseException(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {
        }

        /// <summary>
        /// The error code.
        /// </summary>
        public ErrorCode Code
        {
            get { return _code; }
            set { _code = value; }
        }
    }
}
