// Replaces the outside SDK's licence validator (Inedo.Licensing.LicenseValidator). This stand-in
// knows no key format and accepts no key or activation code: every key is reported invalid.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Inedo.Licensing
{
    public static class LicenseValidator
    {
        /// <summary>
        /// Identifies this machine to the activation service: a hash of the machine name, the same on
        /// every call.
        /// </summary>
        public static string MachineUID
        {
            get
            {
                using (var sha1 = SHA1.Create())
                    return BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName.ToUpperInvariant()))).Replace("-", string.Empty);
            }
        }

        public static bool ValidateActivationCode(string activationCode, string licenseKey) => ValidateActivationCode(activationCode, licenseKey, MachineUID);
        /// <summary>No activation code is accepted here.</summary>
        public static bool ValidateActivationCode(string activationCode, string licenseKey, string machineUID) => false;

        /// <summary>
        /// Always an invalid result: no key given, or a key this stand-in cannot verify.
        /// </summary>
        public static LicenseDetails<OtterLicenseKey> GetOtterKeyStatus(string licenseKey, string activationCode)
        {
            if (string.IsNullOrWhiteSpace(licenseKey))
                return new LicenseDetails<OtterLicenseKey>(null, "No license key is specified.");

            return new LicenseDetails<OtterLicenseKey>(null, "The license key is not valid.");
        }
    }
}
