/*
 * Wraps an exception as an HttpException that keeps the inner exception's message;
 * DpPageBase.ProcessError throws it for failed POST requests.
 */
using System;
using System.Web;
using Newtonsoft.Json;

namespace Privobex.Web.DP
{
    [Serializable]
    public class DpException : HttpException
    {
        public DpException(Exception innerException)
            : base(innerException.Message, innerException)
        {
        }
        /// <summary>
        /// Serialization constructor required for a [Serializable] exception type.
        /// </summary>
        protected DpException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
