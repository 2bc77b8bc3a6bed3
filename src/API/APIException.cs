/*
 * Exception type for API callers that carries an APIExceptionCode. Kernel AFExceptions are turned
 * into it with their code mapped name for name, and any other exception gets Code Failed.
 */
using System;
using IxlaRia.Kernel.Types.Exceptions;
namespace IxlaRia.API
{
    [Serializable]
    public class APIException : Exception
    {
        public APIExceptionCode Code { get; private set; }
        /// <summary>
        /// Constructors without a code leave Code at the enum's default value.
        /// </summary>
        internal APIException() { }
        internal APIException(APIExceptionCode code)
        {
            Code = code;
        }
        internal APIException(string Message) : base(Message)
        {
        }
        internal APIException(APIExceptionCode code, string message)
            : base(message)
        {
            Code = code;
        }
        internal APIException(APIExceptionCode code, string message, Exception inner)
            : base(message, inner)
        {
            Code = code;
        }
        /// <summary>
        /// Keeps the AFException's message and inner exception, not the AFException itself, and
        /// maps its code.
        /// </summary>
        internal APIException(AFException exception)
            : base(exception.Message, exception.InnerException)
        { 
            Code = ConvertAFExceptionCodeToAPIExceptionCode(exception.Code);
        }
        /// <summary>
        /// Also keeps only the message and inner exception of the given exception, not the
        /// exception object itself.
        /// </summary>
        internal APIException(Exception exception)
            : base(exception.Message, exception.InnerException)
        {
            Code = APIExceptionCode.Failed;
        }
        internal APIException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
        /// <summary>
        /// Maps each code to the member of the same name; any code not listed becomes Failed.
        /// </summary>
        private static APIExceptionCode ConvertAFExceptionCodeToAPIExceptionCode(AFExceptionCode code)
        {
            switch (code)
            {
                case AFExceptionCode.Canceled:
                    return APIExceptionCode.Canceled;
                case AFExceptionCode.Failed:
                    return APIExceptionCode.Failed;
                case AFExceptionCode.None:
                    return APIExceptionCode.None;
                case AFExceptionCode.Exclamation:
                    return APIExceptionCode.Exclamation;
                case AFExceptionCode.Information:
                    return APIExceptionCode.Information;
                case AFExceptionCode.Success:
                    return APIExceptionCode.Success;
                case AFExceptionCode.Warning:
                    return APIExceptionCode.Warning;
                default:
                    return APIExceptionCode.Failed;
            }
        }
    }

}
