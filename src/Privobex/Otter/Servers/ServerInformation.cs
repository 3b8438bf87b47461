/*
 * Holds a server's operating system name as a persisted, serializable property.
 */
using System;
using Inedo.Diagnostics;
using Privobex.Extensibility;
using Inedo.Serialization;

namespace Privobex.Otter.Servers
{
    public sealed class ServerInformation
    {
        [Persistent]
        public string OperatingSystem { get; set; }
    }
}
