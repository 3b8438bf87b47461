// Replaces the SDK's shared product configuration file reader (Inedo.Configuration.InedoProductConfigurationFile).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Inedo.Configuration
{
    /// <summary>
    /// The shared configuration file of a product, for example:
    /// &lt;InedoAppConfig&gt;
    ///   &lt;ConnectionString&gt;Server=127.0.0.1;Database=otter;...&lt;/ConnectionString&gt;
    ///   &lt;EncryptionKey&gt;32 hex digits&lt;/EncryptionKey&gt;
    ///   &lt;WebServer Enabled="true" Urls="http://*:8626/" /&gt;
    /// &lt;/InedoAppConfig&gt;
    /// </summary>
    public sealed class InedoProductConfigurationFile
    {
        private InedoProductConfigurationFile()
        {
        }

        public string ConnectionString { get; private set; }
        public string EncryptionKey { get; private set; }
        public bool? WebServerEnabled { get; private set; }
        public IReadOnlyList<string> WebServerUrls { get; private set; }

        /// <summary>
        /// Returns null when the file does not exist.
        /// </summary>
        public static InedoProductConfigurationFile Load(string path)
        {
            if (!File.Exists(path))
                return null;

            var root = XDocument.Load(path).Root;
            var webServer = root.Element("WebServer");
            var urls = (string)webServer?.Attribute("Urls");
            return new InedoProductConfigurationFile
            {
                ConnectionString = NullIfBlank((string)root.Element("ConnectionString")),
                EncryptionKey = NullIfBlank((string)root.Element("EncryptionKey")),
                WebServerEnabled = (bool?)webServer?.Attribute("Enabled"),
                WebServerUrls = urls?.Split(new[] { ';', ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList()
            };
        }

        private static string NullIfBlank(string s) => string.IsNullOrWhiteSpace(s) ? null : s.Trim();
    }
}
