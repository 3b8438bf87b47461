/*
 * HttpArgumentException for an absent argument; the public constructor builds the message from the
 * name, so "id" yields: The parameter "id" is missing. The protected constructors serve subclasses
 * and serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Privobex.Web.HttpArgs
{
    [Serializable]
    public class HttpArgumentMissingException : HttpArgumentException
    {
        protected HttpArgumentMissingException()
        {
        }
        public HttpArgumentMissingException(string argumentName)
            : base(argumentName, string.Format("The parameter \"{0}\" is missing.", argumentName))
        {
        }
        protected HttpArgumentMissingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
