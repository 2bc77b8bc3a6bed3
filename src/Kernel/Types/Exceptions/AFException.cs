/*
 * Carries an AFExceptionCode and an optional function name alongside the usual message and inner
 * exception. Exceptions from the API are converted by mapping their code through
 * ConvertAPIExceptionCodeToAFExceptionCode. Any other exception is wrapped with code Failed. Most
 * constructors set FunctionName to empty when none is given.
 */
using System;
using IxlaRia.API;

namespace IxlaRia.Kernel.Types.Exceptions
{
  [Serializable]
  public class AFException : Exception
  {

    internal AFExceptionCode Code { get; private set; }
    internal string FunctionName { get; private set; }

    internal AFException() : base()
    {
      Code = AFExceptionCode.None;
      FunctionName = string.Empty;
    }

    internal AFException(string message) : base(message)
    {
      Code = AFExceptionCode.None;
      FunctionName = string.Empty;
    }

    internal AFException(AFExceptionCode code, string message) : base(message)
    {
      Code = code;
      FunctionName = string.Empty;
    }

    /// <summary>
    /// FunctionName is not assigned here, so it stays null rather than empty.
    /// </summary>
    internal AFException(AFExceptionCode code, string message, Exception inner) : base(message, inner)
    {
      Code = code;
    }

    internal AFException(AFExceptionCode code, string message, string functionName) : base(message)
    {
      Code = code;
      FunctionName = functionName;
    }
    
    internal AFException(AFExceptionCode code, string message, Exception inner, string functionName) : base(message, inner)
    {
      Code = code;
      FunctionName = functionName;
    }
    
    /// <summary>
    /// Copies the message, the inner exception and Source from ex and maps its code; ex itself does
    /// not become the inner exception, and FunctionName stays null.
    /// </summary>
    internal AFException(APIException ex) : base(ex.Message, ex.InnerException)
    {
      Code = AFException.ConvertAPIExceptionCodeToAFExceptionCode(ex.Code);
      Source = ex.Source;
    }

    /// <summary>
    /// Any other exception is recorded with code Failed, whatever caused it.
    /// </summary>
    internal AFException(Exception ex) : base(ex.Message, ex.InnerException)
    {
      Code = AFExceptionCode.Failed;
      Source = ex.Source;
    }

    public AFException(string message, Exception innerException) : base (message, innerException)
    {
      Code = AFExceptionCode.None;
    }

    /// <summary>
    /// Each listed API code maps to the AF code of the same name, and any value not listed falls
    /// back to Failed.
    /// </summary>
    internal static AFExceptionCode ConvertAPIExceptionCodeToAFExceptionCode(APIExceptionCode code)
    {
      switch(code)
      {
        case APIExceptionCode.Canceled:
          return AFExceptionCode.Canceled;
        case APIExceptionCode.Failed:
          return AFExceptionCode.Failed;
        case APIExceptionCode.None:
          return AFExceptionCode.None;
        case APIExceptionCode.Exclamation:
          return AFExceptionCode.Exclamation;
        case APIExceptionCode.Information:
          return AFExceptionCode.Information;
        case APIExceptionCode.Success:
          return AFExceptionCode.Success;
        case APIExceptionCode.Warning:
          return AFExceptionCode.Warning;
        default:
          return AFExceptionCode.Failed;
      }
    }
  }
}
