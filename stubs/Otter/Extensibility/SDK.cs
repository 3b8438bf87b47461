// Stand-in for the SDK's product facts (SDK.ProductName, SDK.ProductVersion), read from the
// configuration the host registers (InedoSdkConfig.Initialize); empty before that.
using System;
using Inedo.Configuration;

namespace Privobex.Extensibility
{
    public static partial class SDK
    {
        public static string ProductName => InedoSdkConfig.Current?.ProductName;
        public static Version ProductVersion => InedoSdkConfig.Current?.ProductVersion ?? new Version(0, 0);
    }
}
