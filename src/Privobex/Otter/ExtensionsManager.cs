using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Privobex.Otter
{
    /// <summary>
    /// The extensions found in the extensions library (OtterConfig.Extensions.ExtensionsPath): each
    /// assembly there is loaded once, on first use, and recorded with its load result.
    /// </summary>
    public static partial class ExtensionsManager
    {
        /// <summary>
        /// The Lazy default mode runs LoadExtensions at most once, even under concurrent first
        /// calls. After that, a later change to the path has no effect.
        /// </summary>
        private static readonly Lazy<IReadOnlyList<LoadedExtension>> extensions = new(LoadExtensions);

        public static IReadOnlyList<LoadedExtension> GetExtensions() => extensions.Value;

        private static IReadOnlyList<LoadedExtension> LoadExtensions()
        {
            var path = OtterConfig.Extensions.ExtensionsPath;
            // A blank or missing path gives an empty list, not an error.
            if (string.IsNullOrWhiteSpace(path) || !Directory.Exists(path))
                return new LoadedExtension[0];

            var result = new List<LoadedExtension>();
            // Sorting ignores case, so the load order is the same on every run.
            foreach (var file in Directory.EnumerateFiles(path, "*.dll").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                var name = Path.GetFileNameWithoutExtension(file);
                try
                {
                    var assembly = Assembly.LoadFrom(file);
                    result.Add(new LoadedExtension(name, assembly.GetName().Version, new ExtensionLoadResult()));
                }
                catch (Exception ex)
                {
                    // A failed load still produces an entry, with version 0.0 and the exception,
                    // so it is listed alongside the others.
                    result.Add(new LoadedExtension(name, new Version(0, 0), new ExtensionLoadResult(ex)));
                }
            }
            return result;
        }
    }

    public sealed partial class LoadedExtension
    {
        internal LoadedExtension(string name, Version version, ExtensionLoadResult loadResult)
        {
            this.Name = name;
            this.Version = version;
            this.LoadResult = loadResult;
        }

        public string Name { get; }
        public Version Version { get; }
        public ExtensionLoadResult LoadResult { get; }
    }

    public sealed class ExtensionLoadResult
    {
        internal ExtensionLoadResult(params Exception[] loadExceptions) => this.LoadExceptions = loadExceptions;

        /// <summary>
        /// The success constructor passes no exceptions, so only entries created from a caught
        /// exception report false.
        /// </summary>
        public bool Loaded => this.LoadExceptions.Count == 0;
        public IReadOnlyList<Exception> LoadExceptions { get; }
    }
}
