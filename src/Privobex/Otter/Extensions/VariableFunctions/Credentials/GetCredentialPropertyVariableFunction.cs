using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Privobex.Data;
using Inedo.Documentation;
using Inedo.ExecutionEngine.Executer;
using Privobex.Extensibility.Credentials;
using Privobex.Extensibility.VariableFunctions;
using Inedo.Serialization;
using Privobex.Extensibility;

namespace Privobex.Otter.Extensions.VariableFunctions.Credentials
{
    [ScriptAlias("CredentialProperty")]
    [ScriptAlias("GetCredentialProperty", Obsolete = true)]
    [Description("Returns the value of a specified credentials property.")]
    [Tag("credentials")]
    public sealed class GetCredentialPropertyVariableFunction : ScalarVariableFunction
    {
        [DisplayName("credentialName")]
        [Description("The name of the credential to read, optionally prefixed with the type name of the credential separated by the scope resolution operator (i.e. ::).")]
        [VariableFunctionParameter(0)]
        public string Name { get; set; }
        [DisplayName("propertyName")]
        [Description("The name of the credential property to get. If the property is encrypted, the credential itself must be configured to allow the value to be extracted, otherwise the function call will fail at run time.")]
        [VariableFunctionParameter(1)]
        public string PropertyName { get; set; }

        protected override object EvaluateScalar(IVariableFunctionContext context)
        {
            // A null from TryParse means the name is malformed, which is reported separately from
            // a name that is not found.
            var credName = CredentialName.TryParse(this.Name);
            if (credName == null)
                throw new ExecutionFailureException(true, $"The specified credential name \"{this.Name}\" is invalid.");

            // The lookup uses the parsed type name and name; null means no stored credential
            // matches.
            var credentialRow = Data.DB.Credentials_GetCredentialByName(credName.TypeName, credName.Name);
            if (credentialRow == null)
                throw new ExecutionFailureException(true, $"The specified credential \"{this.Name}\" was not found.");

            ResourceCredentials resourceCredentials;
            // Wrapped so that a corrupt or unreadable stored credential fails with a message
            // naming it.
            try
            {
                resourceCredentials = Factory.CreateResourceCredentials(credentialRow);
            }
            catch (Exception ex)
            {
                throw new ExecutionFailureException(true, $"The specified credential \"{this.Name}\" could not be deserialized correctly: {ex.Message}");
            }

            // Only persistent properties of the runtime credential type are eligible. Matching
            // ignores case, so "password" finds "Password".
            var prop = Persistence.GetPersistentProperties(resourceCredentials.GetType(), true).FirstOrDefault(p => string.Equals(p.Name, this.PropertyName, StringComparison.OrdinalIgnoreCase));
            if (prop == null)
                throw new ExecutionFailureException(true, $"The specified credential property \"{this.PropertyName}\" was not found.");

            var persistentAttribute = prop.GetCustomAttribute<PersistentAttribute>();
            // Encrypted properties need the credential's function-access flag. Unencrypted
            // properties are returned regardless of that flag.
            if (persistentAttribute.Encrypted == true && !(bool)credentialRow.AllowFunctionAccess_Indicator)
                throw new ExecutionFailureException(true, $"The specified credential property \"{this.PropertyName}\" is marked as encrypted and the \"{this.Name}\" credential is not configured to allow access to encrypted values.");

            var value = prop.GetValue(resourceCredentials);
            return ConvertValue(value);
        }

        /// <summary>
        /// SecureString values are unprotected to plain text. Byte arrays are read as UTF-8.
        /// </summary>
        private string ConvertValue(object value)
        {
            if (value is System.Security.SecureString ss)
                return AH.Unprotect(ss);

            if (value is byte[] bytes)
            {
                var str = System.Text.Encoding.UTF8.GetString(bytes);
                // The array is zeroed after decoding, so the bytes no longer hold the value.
                Array.Clear(bytes, 0, bytes.Length);
                return str;
            }

            return value?.ToString();
        }
    }
}
