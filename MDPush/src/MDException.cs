using System;

namespace MDPush
{
    /// <summary>
    /// An error of the push server or of a call made without a session; Code is the server's error number or an
    /// MDErrorCode.
    /// </summary>
    public class MDException : Exception
    {
        public MDException(int code, string message)
            : base(message)
        {
            Code = code;
        }

        public int Code { get; private set; }
    }

    public enum MDErrorCode
    {
        APP_REGIST_DEVICE_FAILED = 5601,
        APP_INVALIDCALL = 5602,
    }
}
