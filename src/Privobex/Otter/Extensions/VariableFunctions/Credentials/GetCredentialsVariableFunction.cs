/*
 * Script function that looks up a stored credential by name and returns one of its persistent
 * properties as a string. The name is parsed into a type and a name and read from the database,
 * which also supplies the function-access flag. The factory then turns that record into a
 * ResourceCredentials instance, and the property is found by reflection over its persistent
 * properties. Encrypted properties are returned only when the flag is set. Lookup failures of any
 * kind yield null rather than an error.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Inedo.Serialization;
using Privobex.Data;
using Inedo.Documentation;
using Privobex.Otter.Data;
using Privobex.Extensibility;
using Privobex.Extensibility.Credentials;
using Privobex.Extensibility.VariableFunctions;

namespace Privobex.Otter.Extensions.VariableFunctions.Credentials
{
    /// <summary>
    /// Evaluates to the named credential property as a string, or null when the credential or the
    /// property cannot be found, or the property is encrypted and the credential does not allow
    /// function access.
    /// </summary>
    [ScriptAlias("GetCredentials")]
    [Description("Returns the value of a specified credential property.")]
    [Tag("Credentials")]
    public sealed class GetCredentialsVariableFunction : ScalarVariableFunction
    {
        [DisplayName("credentialName")]
        [VariableFunctionParameter(0)]
        [Description("The name of the credential to read, optionally prefixed with the type name of the credential separated by the scope resolution operator (i.e. ::).")]
        public string Name { get; set; }

        [DisplayName("propertyName")]
        [VariableFunctionParameter(1)]
        [Description("The name of the credential property to get.")]
        public string PropertyName { get; set; }

        protected override object EvaluateScalar(IOtterContext context)
        {
            var credentialFullName = CredentialName.TryParse(this.Name);

            // The out flag comes from the same database record, so the access check below uses
            // that credential's own setting.
            var credential = TryGetCredential(credentialFullName, out bool allowFunctionAccess);
            if (credential == null)
                return null;

            return TryGetPropertyValue(credential, this.PropertyName, allowFunctionAccess);
        }

        private static string TryGetPropertyValue(ResourceCredentials credential, string propertyName, bool allowFunctionAccess)
        {
            // Matching ignores case, so "username" finds UserName. If several names match, the
            // first returned wins.
            var property = Inedo.Serialization.Persistence.GetPersistentProperties(credential.GetType(), true)
                .FirstOrDefault(p => string.Equals(p.Name, propertyName, StringComparison.OrdinalIgnoreCase));
            // An encrypted property is read only when the credential allows function access.
            if (property == null || (property.GetCustomAttribute<PersistentAttribute>().Encrypted && !allowFunctionAccess))
                return null;

            // A property whose value is null yields null; otherwise the value's ToString result is
            // returned.
            return property.GetValue(credential)?.ToString();
        }

        private static ResourceCredentials TryGetCredential(CredentialName name, out bool allowFunctionAccess)
        {
            // Assigned before the try so the out parameter has a value even when the lookup
            // throws.
            allowFunctionAccess = false;
            try
            {
                var creds = DB.Credentials_GetCredentialByName(name.TypeName, name.Name);
                // When no record is found, creds is null, the comparison is false, and access
                // stays denied.
                allowFunctionAccess = creds?.AllowFunctionAccess_Indicator == YNIndicator.Yes;
                return Factory.CreateResourceCredentials(creds);
            }
            catch
            {
                // Any exception from the database call or the factory is treated the same as a
                // missing credential.
                return null;
            }
        }
    }
}
