// Replaces the outside SDK's licence result types (Inedo.Licensing.LicenseDetails<T>, OtterLicenseKey, OtterLicenseType, LicensingException).
using System;

namespace Inedo.Licensing
{
    /// <summary>
    /// The outcome of checking a licence key: the key when it is valid, else null and the reason.
    /// </summary>
    public sealed class LicenseDetails<TKey> where TKey : class
    {
        public LicenseDetails(TKey licenseKey, string message)
        {
            this.LicenseKey = licenseKey;
            this.Message = message;
        }

        public TKey LicenseKey { get; }
        public bool IsValid => this.LicenseKey != null;
        public string Message { get; }
    }

    public enum OtterLicenseType
    {
        Free,
        Express,
        Enterprise
    }

    /// <summary>
    /// What a valid key grants.
    /// </summary>
    public sealed class OtterLicenseKey
    {
        public OtterLicenseKey(OtterLicenseType licenseType, int maxServers)
        {
            this.LicenseType = licenseType;
            this.MaxServers = maxServers;
        }

        public OtterLicenseType LicenseType { get; }
        public int MaxServers { get; }
    }

    public sealed class LicensingException : Exception
    {
        public LicensingException(string message)
            : base(message)
        {
        }
    }
}
