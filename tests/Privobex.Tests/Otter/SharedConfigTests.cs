using System;
using System.IO;
using Inedo.Security;
using Inedo.Serialization;
using Privobex.Otter;
using Privobex.Otter.ClusterManagement;
using Xunit;

namespace Privobex.Tests.Otter
{
    /// <summary>
    /// SharedConfig initializes once per process, so each case runs in its own AppDomain.
    /// </summary>
    [Collection(OtterDatabaseCollection.Name)]
    public class SharedConfigTests
    {
        [Theory]
        [InlineData("00112233445566778899AABBCCDDEEFF", true)]
        [InlineData("00112233445566778899AABBCCDDEEF", false)]
        public void Initialize_ReadsConnectionStringFile_AndKeyProtectsPersistedSecrets(string key, bool encrypted)
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "\n   \n  Server=127.0.0.1;Database=fromfile  \nsecond line\n");
            var saved = new[] { "OTTER_SQL_CONNECTION_STRING", "OTTER_SQL_CONNECTION_STRING_FILE", "OTTER_ENCRYPTION_KEY" };
            var old = Array.ConvertAll(saved, Environment.GetEnvironmentVariable);
            var domain = AppDomain.CreateDomain("sharedconfig", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                Environment.SetEnvironmentVariable("OTTER_SQL_CONNECTION_STRING", " ");
                Environment.SetEnvironmentVariable("OTTER_SQL_CONNECTION_STRING_FILE", file);
                Environment.SetEnvironmentVariable("OTTER_ENCRYPTION_KEY", key);

                var probe = (Probe)domain.CreateInstanceAndUnwrap(typeof(Probe).Assembly.FullName, typeof(Probe).FullName);
                var result = probe.Run();

                Assert.Equal("Server=127.0.0.1;Database=fromfile", result[0]);
                Assert.Equal(encrypted, result[1] == "True");
                // The secret's bytes (base64 "AQIDBA==") appear in the XML only when unencrypted.
                Assert.Equal(!encrypted, result[2].Contains("AQIDBA=="));
                Assert.Equal("AQIDBA==", result[3]);
            }
            finally
            {
                AppDomain.Unload(domain);
                for (int i = 0; i < saved.Length; i++)
                    Environment.SetEnvironmentVariable(saved[i], old[i]);
                File.Delete(file);
            }
        }

        public sealed class Probe : MarshalByRefObject
        {
            public string[] Run()
            {
                SharedConfig.Initialize();
                var xml = Persistence.SerializeToPersistedObjectXml(new EncryptedValue { Value = new byte[] { 1, 2, 3, 4 } });
                var back = ((EncryptedValue)Persistence.DeserializeFromPersistedObjectXml(xml)).Value;
                return new[] { SharedConfig.ConnectionString, (Encrypter.Default != null).ToString(), xml, Convert.ToBase64String(back) };
            }
        }
    }
}
