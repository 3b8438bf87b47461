using System;

namespace Privobex.Web.DP
{
    /// <summary>
    /// HTTP method restriction.
    /// </summary>
    [Flags]
    public enum ApiHttpMethod
    {
        /// <summary>
        /// All methods are allowed.
        /// </summary>
        All     = 0,
        /// <summary>
        /// The DELETE method is allowed.
        /// </summary>
        Delete  = 1,
        /// <summary>
        /// The GET method is allowed.
        /// </summary>
        Get     = 2,
        /// <summary>
        /// The HEAD method is allowed.
        /// </summary>
        Head    = 4,
        /// <summary>
        /// The OPTIONS method is allowed.
        /// </summary>
        Options = 8,
        /// <summary>
        /// The POST method is allowed.
        /// </summary>
        Post    = 16,
        /// <summary>
        /// The PUT method is allowed.
        /// </summary>
        Put     = 32,
        /// <summary>
        /// The TRACE method is allowed.
        /// </summary>
        Trace   = 64
    }
}
