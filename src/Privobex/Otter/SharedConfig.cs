/*
 * Reads startup settings once per process: the database connection string, web server options and
 * the encryption key used for stored credentials. Environment variables, or files named by
 * environment variables, take precedence over a shared product configuration file, whose folder
 * depends on the operating system. The chosen key, when usable, becomes the default encrypter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Inedo.Configuration;
using Inedo.Diagnostics;
using Inedo.Security;
using static System.Environment;

namespace Privobex.Otter;

public static class SharedConfig
{
    private const string CurrentProduct = "Otter";

    private static bool initialized = false;

    public static string? ConnectionString { get; private set; }
    public static bool WebServerEnabled { get; private set; }
    public static IReadOnlyList<string>? WebServerUrls { get; private set; }

    /// <summary>
    /// The flag is set only at the end, so a call that throws partway leaves it false and the next
    /// call runs everything again.
    /// </summary>
    public static void Initialize()
    {
        if (!initialized)
        {
            var configFile = LoadConfigFile();

            var connString = ReadConnectionString();
            if (connString == null)
                connString = configFile?.ConnectionString;

            ConnectionString = connString;

            // Without a config file, or with no value in it, the web server counts as enabled.
            WebServerEnabled = configFile?.WebServerEnabled ?? true;
            WebServerUrls = configFile?.WebServerUrls;

            var key = ReadEncryptionKey();
            // Only the key from the config file goes through AH.Unprotect; a key from the
            // environment is used as read.
            if (key == null)
                key = AH.Unprotect(configFile?.EncryptionKey);

            ConfigureEncryption(key);

            initialized = true;
        }
    }

    private static InedoProductConfigurationFile? LoadConfigFile()
    {
        Logger.Debug("Attempting to use shared configuration for Otter.");

        string configPath = Path.Combine(GetSharedConfigFolderPath(), "Otter.config");

        var config = InedoProductConfigurationFile.Load(configPath);
        if (config != null)
        {
            Logger.Debug($"Shared configuration file loaded from {configPath}.");
            return config;
        }
        else
        {
            Logger.Debug($"Shared configuration file not found at {configPath}.");
            return config;
        }
    }

    private static void ConfigureEncryption(string? key)
    {
        // Any key other than a 32-character one only logs a warning and leaves Encrypter.Default
        // as it was; a parse failure is logged the same way.
        if (!string.IsNullOrWhiteSpace(key) && key.Length == 32)
        {
            try
            {
                Encrypter.Default = new Encrypter((byte[]?)null, AH.ParseHex(key));
            }
            catch (Exception ex)
            {
                Logger.Warning("Could not set encryption key: " + ex.Message);
                return;
            }
        }
        else
        {
            Logger.Warning("No encryption key is configured. Credentials will be stored in plain text.");
        }
    }

    private static string? ReadConnectionString()
    {
        // The variable wins when set; otherwise the file it names is read and its first non-blank
        // line is returned trimmed. A missing or unreadable file yields null because the exception
        // is swallowed.
        var value = GetEnvironmentVariable("OTTER_SQL_CONNECTION_STRING");
        if (!string.IsNullOrWhiteSpace(value))
            return value.Trim();

        var filePath = Environment.GetEnvironmentVariable("OTTER_SQL_CONNECTION_STRING_FILE")?.Trim();
        if (!string.IsNullOrEmpty(filePath))
        {
            try
            {
                using var reader = File.OpenText(filePath);

                string? line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (!string.IsNullOrWhiteSpace(line))
                        return line.Trim();
                }
            }
            catch { }
        }

        return null;
    }
    private static string? ReadEncryptionKey()
    {
        // Same lookup order as ReadConnectionString: the variable first, then the first non-blank
        // line of the file named by the _FILE variable.
        var value = GetEnvironmentVariable("OTTER_ENCRYPTION_KEY");
        if (!string.IsNullOrWhiteSpace(value))
            return value.Trim();

        var filePath = Environment.GetEnvironmentVariable("OTTER_ENCRYPTION_KEY_FILE")?.Trim();
        if (!string.IsNullOrEmpty(filePath))
        {
            try
            {
                using var reader = File.OpenText(filePath);

                string? line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (!string.IsNullOrWhiteSpace(line))
                        return line.Trim();
                }
            }
            catch { }
        }

        return null;
    }

    /// <summary>
    /// On Windows CommonApplicationData usually resolves to the ProgramData folder.
    /// </summary>
    private static string GetSharedConfigFolderPath() => PrivobexLib.IsLinux ? "/etc/inedo" : Path.Combine(GetFolderPath(SpecialFolder.CommonApplicationData), "Inedo", "SharedConfig");
}
