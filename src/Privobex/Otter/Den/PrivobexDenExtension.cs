/*
 * Reads one extension's metadata from a JSON object and decides whether that extension suits a
 * product and version. TryParse wraps the private constructor and returns null whenever parsing
 * throws. The constructor uses ReadOverrides to turn "_privobexProducts" into a map from product
 * to a minimum version. It reads "_targetFrameworks" and falls back to net452. IsCompatible looks
 * the product up in that map and compares the required version. Its parameterless overload uses
 * the SDK's product name and assembly version, each computed once on first use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Privobex.Extensibility;
using Privobex.Otter.Den;
using Newtonsoft.Json.Linq;

namespace Privobex.Otter.Den
{
    public sealed class PrivobexDenExtension
    {
        /// <summary>
        /// An unrecognised product name becomes None, which IsCompatible rejects. With
        /// PublicationOnly, concurrent first callers may each run the factory, but all of them see
        /// the first stored value.
        /// </summary>
        internal static readonly Lazy<PrivobexProduct> sdkProduct = new Lazy<PrivobexProduct>(
            () => Enum.TryParse(Privobex.Extensibility.SDK.ProductName, out PrivobexProduct p) ? p : PrivobexProduct.None,
            LazyThreadSafetyMode.PublicationOnly
        );
        private static readonly Lazy<Version> sdkVersion = new Lazy<Version>(
            () => typeof(Privobex.Extensibility.SDK).Assembly.GetName().Version,
            LazyThreadSafetyMode.PublicationOnly
        );

        private PrivobexDenExtension(JObject obj)
        {
            this.Name = (string)obj.Property("name");
            this.Title = (string)obj.Property("title");
            // Any exception in this constructor, such as a value the cast cannot convert, makes
            // TryParse return null.
            this.Version = ExtensionVersion.Parse((string)obj.Property("version"));
            this.Published = (DateTimeOffset?)obj.Property("published");
            this.IconUrl = (string)obj.Property("icon");
            // A missing or malformed SDK version leaves SdkVersion null instead of failing the
            // parse.
            this.SdkVersion = System.Version.TryParse((string)obj.Property("_privobexSdkVersion"), out var v) ? v : null;
            this.Description = (string)obj.Property("description");
            this.CompatibleProductVersions = new ReadOnlyDictionary<PrivobexProduct, Version>(ReadOverrides(obj.Property("_privobexProducts")?.Value as JArray));

            var defaultTargetFrameworks = new[] { "net452" };
            if (obj.Property("_targetFrameworks")?.Value is JArray targetFrameworks)
            {
                // Non-string entries are dropped. If none remain, or the array is absent, the list
                // stays net452.
                var newTargetFrameworks = targetFrameworks.Where(a => a.Type == JTokenType.String).Select(t => t.Value<string>()).ToArray();
                if (newTargetFrameworks.Length != 0)
                    defaultTargetFrameworks = newTargetFrameworks;
            }
            this.TargetFrameworks = Array.AsReadOnly(defaultTargetFrameworks);
        }

        public string Name { get; }
        public string Title { get; }
        public ExtensionVersion Version { get; }
        public DateTimeOffset? Published { get; }
        public string IconUrl { get; }
        public Version SdkVersion { get; }
        public string Description { get; }
        public IReadOnlyDictionary<PrivobexProduct, Version> CompatibleProductVersions { get; }
        public IReadOnlyCollection<string> TargetFrameworks { get; }

        public bool IsCompatible() => IsCompatible(sdkProduct.Value, sdkVersion.Value);
        public bool IsCompatible(PrivobexProduct product, Version version)
        {
            // None is what the parameterless overload passes when the SDK product name did not
            // parse.
            if (product == PrivobexProduct.None || version == null)
                return false;

            if (!this.CompatibleProductVersions.TryGetValue(product, out var compatSdkVersion))
                return false;

            // A product listed without a version falls back to the extension's own SDK version; if
            // both are null the extension counts as incompatible.
            var requiredVersion = compatSdkVersion ?? this.SdkVersion;
            // For example, a listed minimum of 1.2 gives true when running 1.3 or 1.2, and false
            // when running 1.1.
            return requiredVersion != null && requiredVersion <= version;
        }

        internal static PrivobexDenExtension TryParse(JObject obj)
        {
            try
            {
                return new PrivobexDenExtension(obj);
            }
            catch
            {
                return null;
            }
        }
        private static SortedList<PrivobexProduct, Version> ReadOverrides(JArray array)
        {
            // An empty map makes every product incompatible.
            if (array == null || array.Count == 0)
                return new SortedList<PrivobexProduct, Version>(0);

            var overrides = new SortedList<PrivobexProduct, Version>(array.Count);
            foreach (var val in array)
            {
                // A bare product-name string stores a null version, which IsCompatible replaces
                // with SdkVersion. A later entry for the same product overwrites an earlier one.
                if (val is JValue jval && jval.Type == JTokenType.String && Enum.TryParse(jval.Value<string>(), out PrivobexProduct product))
                {
                    overrides[product] = null;
                    continue;
                }

                // An object must hold exactly one property, named for a product, whose string
                // value is the minimum version. An unparseable version skips the entry, so that
                // product stays unlisted and counts as incompatible.
                if (val is JObject jobj && jobj.Properties().Count() == 1)
                {
                    var prop = jobj.Properties().First();
                    if (Enum.TryParse(prop.Name, out product) && prop.Value is JValue optionProduct && optionProduct.Type == JTokenType.String)
                    {
                        if (System.Version.TryParse(optionProduct.Value<string>(), out var version))
                            overrides[product] = version;
                    }
                }
            }

            return overrides;
        }
    }
}
