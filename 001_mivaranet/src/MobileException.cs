using System;
using System.Net;

namespace mivara.net
{
    public class MobileException : Exception
    {
        public HttpStatusCode StatusCode { get; set; }

        /// <summary>
        /// Hides Exception.Message, so code holding an Exception reference sees the base message
        /// instead.
        /// </summary>
        public new string Message { get; set; }


        public MobileException(HttpStatusCode statusCode, string error)
        {
            StatusCode = statusCode;
            Message = error;
        }
    }
}
