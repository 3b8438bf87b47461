/*
 * Holds a Windows account's user name and a password that is persisted encrypted. Equality
 * compares user names ignoring case and the unprotected passwords exactly, and GetHashCode
 * combines the same two values.
 */
using System;
using System.ComponentModel;
using System.Security;
using Inedo.Documentation;
using Privobex.Extensibility.Credentials;
using Privobex.Web;
using Inedo.Serialization;

namespace Privobex.Otter.Extensions.Credentials
{
    [DisplayName("Windows")]
    [Description("Credentials that represent a Windows domain account.")]
    public sealed class WindowsCredentials : ResourceCredentials, IEquatable<WindowsCredentials>
    {
        public WindowsCredentials()
        {
        }

        [Persistent]
        [EditorField(HelpText = "The username should be fully-qualified, either with the NETBIOS name (i.e. DOMAIN\\user) or FQDN (i.e. user@domain).")]
        [DisplayName("User name")]
        public string UserName { get; set; }

        /// <summary>
        /// The encrypted flag covers storage only, and the editor shows the field as a password
        /// box; in memory the value is a SecureString.
        /// </summary>
        [Persistent(Encrypted = true)]
        [EditorField(EditMode = FieldEditMode.Password)]
        public SecureString Password { get; set; }

        public override RichDescription GetDescription()
        {
            return new RichDescription(this.UserName);
        }

        public bool Equals(WindowsCredentials other)
        {
            return Equals(this, other);
        }
        public override bool Equals(object obj)
        {
            return Equals(this, obj as WindowsCredentials);
        }
        public override int GetHashCode()
        {
            // XOR of the two hashes. A password that unprotects to null hashes as the empty
            // string.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(this.UserName) ^ StringComparer.Ordinal.GetHashCode(AH.Unprotect(this.Password) ?? string.Empty);
        }

        private static bool Equals(WindowsCredentials x, WindowsCredentials y)
        {
            // With no operator overload, == compares references, so the same instance, or two
            // nulls, is equal without comparing any values.
            if (x == y)
                return true;
            if (x == null || y == null)
                return false;

            // "CORP\\ann" equals "corp\\ANN" only when both passwords match character for
            // character, case included.
            return StringComparer.OrdinalIgnoreCase.Equals(x.UserName, y.UserName)
                && StringComparer.Ordinal.Equals(AH.Unprotect(x.Password), AH.Unprotect(y.Password));
        }
    }
}
