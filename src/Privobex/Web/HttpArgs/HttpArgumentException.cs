/*
 * Argument error tied to a named HTTP argument; the public constructor passes the message and the
 * name to ArgumentException in that order, and the protected constructors serve subclasses and
 * serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Privobex.Web.HttpArgs
{
    [Serializable]
    public class HttpArgumentException : ArgumentException
    {
        protected HttpArgumentException()
        {
        }
        public HttpArgumentException(string argumentName, string message)
            : base(message, argumentName)
        {
        }
        protected HttpArgumentException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
