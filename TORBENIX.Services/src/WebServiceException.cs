/*
 * Exception type with the standard constructors; the protected one rebuilds an instance from
 * serialized data, as a [Serializable] exception needs.
 */
using System;

namespace TORBENIX.Services
{
  [Serializable()]
  public class WebServiceException: Exception
  {
    public WebServiceException() : base() { }

    public WebServiceException(string message) : base(message) { }

    public WebServiceException(string message, Exception inner) : base(message, inner) { }

    protected WebServiceException(System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context)
      : base(info, context) { }
  }
}
