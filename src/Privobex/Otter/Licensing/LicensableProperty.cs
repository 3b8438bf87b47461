/*
 * Holds one license-page row: a name, a compliance flag and a display string, all derived from a
 * used count and a licensed count.
 */
using System;

namespace Privobex.Otter.Licensing
{
    /// <summary>
    /// Represents a value displayed in the license information page.
    /// </summary>
    public sealed class LicensableProperty
    {
        public string Name { get; }
        public bool Compliant { get; }
        public string Description { get; }

        public LicensableProperty(string name, int usedCount, int licenseCount)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));
            if (usedCount < 0)
                throw new ArgumentOutOfRangeException(nameof(usedCount));
            if (licenseCount < 0)
                throw new ArgumentOutOfRangeException(nameof(licenseCount));

            this.Name = name;
            // Using exactly the licensed number counts as compliant, so 5 used of 5 passes. An
            // empty name throws just as a null one does.
            this.Compliant = usedCount <= licenseCount;
            // A licensed count of 10 with 3 used displays as "10 (3 in use)".
            this.Description = licenseCount + " (" + usedCount + " in use)";
        }
    }
}
