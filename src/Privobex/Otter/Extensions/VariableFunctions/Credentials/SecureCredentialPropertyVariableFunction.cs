/*
 * Resolves a named credential in the current project and environment and returns one of its
 * properties as plain text. EvaluateScalar tries secure credentials first. If none are found, it
 * falls back to resource credentials, taking the type name from the stored credential list when
 * the name has no type prefix and exactly one type matches. It finds the property by
 * case-insensitive name among the credential type's persistent properties. An encrypted property
 * is only returned if the credential's record has function access set to Yes, and ConvertValue
 * turns the value into a string.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Privobex.Data;
using Inedo.Documentation;
using Inedo.ExecutionEngine;
using Inedo.ExecutionEngine.Executer;
using Privobex.Extensibility;
using Privobex.Extensibility.VariableFunctions;
using Privobex.Extensibility.Credentials;
using Privobex.Otter.Data;
using Inedo.Serialization;
using System.Text;
using System.Security;

namespace Privobex.Otter.Extensions.VariableFunctions.Credentials
{
    /// <summary>
    /// All three aliases register this same function, so scripts may call it by any of these names.
    /// </summary>
    [ScriptAlias("SecureCredentialProperty")]
    [ScriptAlias("CredentialProperty")]
    [ScriptAlias("GetCredentialProperty")]
    [Description("the decrypted plain text value of a specified credentials property")]
    [Example(@"# HDarsUser is a Username & Password Credentials with 'Allow encrypted properties...' checked

set $username = $SecureCredentialProperty(HDarsUser, Username);
set $password = $SecureCredentialProperty(HDarsUser, Password);

Log-Debug Executing sometool.exe -user $username -pass *****;
Exec sometool.exe -user $username -pass $password;
")]
    [Note("This function should not be used when an alternative is available (such as a Credentials " +
    "property on an operation) since it removes the benefits and security provided by Secure Credentials. "+
    "The primary use case is integrating with third-party tools that only accept credentials as text, or for writing out environment-restricted values to configuration files.")]
    public sealed class SecureCredentialPropertyVariableFunction : ScalarVariableFunction
    {
        /// <summary>
        /// Position 0 makes the credential name the first positional argument; it may carry a type
        /// prefix with ::, as the ambiguity error below suggests.
        /// </summary>
        [VariableFunctionParameter(0)]
        [ScriptAlias("credential")]
        [Description("The name of the credential to read.")]
        public string CredentialName { get; set; }

        [VariableFunctionParameter(1)]
        [ScriptAlias("property")]
        [Description("The name of the credential property to get. If the property is encrypted, the "
            + "credential itself must be configured to allow the value to be extracted, otherwise the "
            + "function call will fail at run time.")]
        public string PropertyName { get; set; }

        protected override object EvaluateScalar(IVariableFunctionContext context)
        {
            // Parsing first means a malformed name fails before any lookup, and the parsed form is
            // reused for the fallback lookup and the encrypted-value check.
            var legacyName = Privobex.Extensibility.Credentials.CredentialName.TryParse(this.CredentialName);
            if (legacyName == null)
                throw new ExecutionFailureException(true, "The specified credential name \"" + this.CredentialName + "\" is invalid.");

            var resolutionContext = new CredentialResolutionContext(context.ProjectId, context.EnvironmentId);
            // Only a null result here leads to the resource-credential fallback; the raw, unparsed
            // name is passed.
            var credentials = SecureCredentials.TryCreate(this.CredentialName, resolutionContext);
            if (credentials == null)
            {
                // Without a type prefix the type is inferred. For example, if "HDarsUser" exists
                // under one type only, that type is used. Zero types or two or more distinct types
                // throw, and types differing only by case count as one.
                if (legacyName.TypeName == null)
                {
                    var types = DB.Context.Default.Credentials_GetCredentials()
                        .Where(c => string.Equals(c.Credential_Name, legacyName.Name, StringComparison.OrdinalIgnoreCase))
                        .Select(c => c.LegacyResourceCredentialType_Name)
                        .ToHashSet(StringComparer.OrdinalIgnoreCase);

                    if (types.Count == 0)
                        throw new ExecutionFailureException(true, "There are no credentials named \"" + legacyName.Name + "\" found in the system.");
                    if (types.Count > 1)
                        throw new ExecutionFailureException(true, "There are multiple credential types with the name \"" + legacyName.Name + "\" found in the system. Use the scope resolution operator (i.e. ::) to specify a type, for example: UsernamePassword::" + legacyName.Name);

                    legacyName = new Privobex.Extensibility.Credentials.CredentialName(types.First(), legacyName.Name);
                }

                credentials = ResourceCredentials.TryCreate(legacyName.TypeName, legacyName.Name, context.EnvironmentId, context.ProjectId, true);
            }

            // Reached when both the secure and the resource lookups returned null.
            if (credentials == null)
                throw new ExecutionFailureException($"Could not find a Secure Credentials named \"{this.CredentialName}\"; this error may occur if you renamed a credential, or the application or environment in context does not match any existing credentials. To resolve, edit this item, property, or operation's configuration, ensure a valid credential for the application/environment in context is selected, and then save.");

            // The runtime type of the resolved object is searched, so properties of the concrete
            // credential class are found; the first case-insensitive name match wins.
            var property = Persistence.GetPersistentProperties(credentials.GetType(), true)
                .FirstOrDefault(p => string.Equals(p.Name, this.PropertyName, StringComparison.OrdinalIgnoreCase));
            if (property == null)
                throw new ExecutionFailureException(true, "The specified credential property \"" + this.PropertyName + "\" was not found.");

            // Unencrypted properties skip this block and are returned directly.
            if (property.GetCustomAttribute<PersistentAttribute>().Encrypted)
            {
                var creds = Privobex.Extensibility.SDK.GetCredentials(resolutionContext);

                // Matches on name and, when a type prefix exists, on type; with no prefix any type
                // matches.
                var credInfo = creds
                    .Where(info => string.IsNullOrEmpty(legacyName.TypeName) || string.Equals(info.LegacyResourceCredentialTypeName, legacyName.TypeName, StringComparison.OrdinalIgnoreCase))
                    .Where(info => string.Equals(legacyName.Name, info.Name, StringComparison.OrdinalIgnoreCase))
                    .FirstOrDefault();

                // Second attempt compares the full parsed name against the qualified name.
                if (credInfo == null)
                {
                    credInfo = creds
                        .Where(info => string.Equals(legacyName.FullName, info.QualifiedName, StringComparison.OrdinalIgnoreCase))
                        .FirstOrDefault();
                }

                // If neither search matched, a null Id is passed here, and access is refused
                // unless the returned record has the indicator set to Yes.
                var extCredInfo = DB.Credentials_GetCredential(credInfo?.Id);
                if (extCredInfo?.AllowFunctionAccess_Indicator != YNIndicator.Yes)
                    throw new ExecutionFailureException(true, "The specified credential property \"" + this.PropertyName + "\" is marked as encrypted and the \"" + this.CredentialName + "\" credential is not configured to allow access to encrypted values.");
            }

            // The value is read by reflection from the resolved credentials object, not from the
            // list entries searched above.
            return this.ConvertValue(property.GetValue(credentials));
        }

        /// <summary>
        /// SecureString values go through AH.Unprotect. Byte arrays are decoded as UTF-8, and the
        /// array passed in is then zeroed. Null stays null rather than becoming an empty string,
        /// and anything else uses ToString.
        /// </summary>
        private string ConvertValue(object value)
        {
            if (value is SecureString ss)
                return AH.Unprotect(ss);

            if (value is byte[] bytes)
            {
                string s = PrivobexLib.UTF8Encoding.GetString(bytes);
                Array.Clear(bytes, 0, bytes.Length);
                return s;
            }

            if (value == null)
                return null;

            return value.ToString();
        }
    }
}
