using System;
using System.Net;

namespace mivara.net
{
    public class MobileException : Exception
    {
        public HttpStatusCode StatusCode { get; set; }

        /// <summary>
        /// Hides Exception.Message; the server's error text is passed to the base as well, so both
        /// give it.
        /// </summary>
        public new string Message { get; set; }


        public MobileException(HttpStatusCode statusCode, string error) : base(error)
        {
            StatusCode = statusCode;
            Message = error;
        }
    }
}
