// Stand-in for the SDK's product facts (SDK.ProductName, SDK.ProductVersion): the host names the
// product it runs as once at start through Initialize.
using System;

namespace Privobex.Extensibility
{
    public static partial class SDK
    {
        public static string ProductName { get; private set; }
        public static Version ProductVersion { get; private set; } = new Version(0, 0);

        public static void Initialize(string productName, Version productVersion)
        {
            ProductName = productName ?? throw new ArgumentNullException(nameof(productName));
            ProductVersion = productVersion ?? throw new ArgumentNullException(nameof(productVersion));
        }
    }
}
