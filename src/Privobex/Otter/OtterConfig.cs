/*
 * Exposes the product's persisted settings as static, typed properties grouped into nested sealed
 * classes, each passing itself as the type argument to the generic OtterConfig base. Every getter
 * calls one of the inherited read helpers with no key passed explicitly, and many add a fixed
 * default with the null-coalescing operator when that read returns null; every setter hands the
 * value to an inherited write helper. The proxy and SMTP groups go beyond storage and build
 * System.Net objects from their settings, and the onboarding switch clears related flags when
 * turned off. The top-level class also offers a cache invalidation call and a static event that
 * callers raise separately.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Inedo.Diagnostics;
using Privobex.IO;

namespace Privobex.Otter
{
    /// <summary>
    /// Abstract with only a private constructor, so it is never instantiated; its own settings and
    /// the nested groups are all reached through static members on the type.
    /// </summary>
    public abstract class OtterConfig : OtterConfig<OtterConfig>
    {
        private OtterConfig()
        {
        }

        /// <summary>
        /// Static event, so a handler stays attached for the life of the process unless it is
        /// removed; within this class only OnCacheInvalidated raises it.
        /// </summary>
        [Undisclosed]
        public static event EventHandler CacheInvalidated;

        /// <summary>
        /// The sender is null because there is no instance to pass; the null-conditional invoke
        /// makes this a no-op when nothing has subscribed.
        /// </summary>
        [Undisclosed]
        public static void OnCacheInvalidated() => CacheInvalidated?.Invoke(null,EventArgs.Empty);

        /// <summary>
        /// Calls Invalidate on InternalConfig.Cache and does not raise CacheInvalidated, so callers
        /// that need subscribers told must also call OnCacheInvalidated.
        /// </summary>
        public static void InvalidateCache() => InternalConfig.Cache.Invalidate();

        /// <summary>
        /// Returns ReadValue's result unchanged with no default, like most string settings in this
        /// file.
        /// </summary>
        [Description("The base URL that represents the host and port when connecting to Otter from the web.")]
        public static string OtterBaseUrl
        {
            get => ReadValue();
            set => WriteValue(value);
        }
        /// <summary>
        /// Same pass-through pattern as OtterBaseUrl; no fallback URL is supplied in the getter.
        /// </summary>
        [Description("The base URL of the integration service that InedoDotComWebClient calls.")]
        public static string IntegrationUrl { get => ReadValue(); set => WriteValue(value); }

        #region Agents

        /// <summary>
        /// Declares no constructor, unlike most groups here, so C# gives it an implicit public one.
        /// </summary>
        public sealed class Agents : OtterConfig<Agents>
        {
            [Description("The agent instance name to connect to. When not specified, the default (unnamed) instance is used. Requires PrivobexAgent v43 or newer.")]
            public static string InstanceId { get => ReadValue(); set => WriteValue(value); }
            /// <summary>
            /// Falls back to 10 when ReadInt32 returns null; any stored integer, including zero or
            /// negative, is returned as is.
            /// </summary>
            [Description("The number of minutes to wait when attempting to check/update a PowerShell agent before closing the connection and trying again.")]
            public static int PowerShellScanTimeout { get => ReadInt32() ?? 10; set => WriteValue(value); }
            [Description("When true, the Otter service will listen for incoming connections from Privobex agents configured for outgoing connections.")]
            public static bool ListenerEnabled { get => ReadBoolean() ?? false; set => WriteValue(value); }
            /// <summary>
            /// Falls back to 46336 when unset; the getter does not check the port range.
            /// </summary>
            [Description("Specifies the port that the Otter service will listen to for incoming connections when the ListenerEnabled value is set to true.")]
            public static int ListenerPort { get => ReadInt32() ?? 46336; set => WriteValue(value); }
            /// <summary>
            /// No default thumbprint is supplied, so the getter's result depends entirely on what
            /// was written.
            /// </summary>
            [Description("Specifies the thumbprint of the X509 certificate used to secure the listener when the ListenerEnabled value is set to true.")]
            public static string ListenerCertificateThumbprint { get => ReadValue(); set => WriteValue(value); }
        }

        #endregion

        #region Diagnostics

        public sealed class Diagnostics : OtterConfig<Diagnostics>
        {
            /// <summary>
            /// The default comes from casting MessageLevel.Warning to int, so it tracks that enum
            /// member's numeric value rather than a literal.
            /// </summary>
            [Description("The minimum log level to record in the diagnostics center. 0 is debug, 10 is info, 20 is warning, 30 is error.")]
            public static int MinimumLogLevel { get => ReadInt32() ?? (int)MessageLevel.Warning; set => WriteValue(value); }
            /// <summary>
            /// Stored as a tri-state integer rather than a bool; the getter returns 0 when nothing
            /// is stored and passes any other integer through unchecked.
            /// </summary>
            [Description("Determines whether the Customer Experience & Improvement Program is enabled, which periodically transmits error and performance metrics to Loupe Server. A value of 0 (default) will "
                + "disable CEIP but display a 'enroll' message on the homepage, 1 = CEIP enabled, -1 = CEIP disabled. See https://docs.example/support/documentation/various/ceip/overview for more "
                + "information."
            )]
            public static int CeipEnabled { get => ReadInt32() ?? 0; set => WriteValue(value); }
        }

        #endregion

        #region Execution

        public sealed class Execution : OtterConfig<Execution>
        {
            private Execution()
            {
            }

            /// <summary>
            /// Falls back to 3600 when unset; stored zero and negative values are returned
            /// unchanged, leaving their special handling to whatever reads this property.
            /// </summary>
            [Description("Determines the number of seconds that should elapse before routine configuration drift collection and remediation occurs. "
                + "A value of 0 disables routine configuration drift collection, and a negative value will cause the routine configuration to only occur one time immediately when the Otter service is started. "
                + "A value of 1 hour (3600 seconds) is recommended for most installations.")]
            public static int RoutineConfigurationExecutionThrottle { get => ReadInt32() ?? 3600; set => WriteValue(value); }

            /// <summary>
            /// The second argument to AH.CoalesceString is a folder named OtterTemp under
            /// Path.GetTempPath(), rebuilt with PathEx.Combine on every read.
            /// </summary>
            [Description("The default temporary directory for executions on the Otter server.")]
            public static string DefaultWorkingDirectory
            {
                get => AH.CoalesceString(ReadValue(), PathEx.Combine(System.IO.Path.GetTempPath(), "OtterTemp"));
                set => WriteValue(value);
            }

            /// <summary>
            /// -1 is the unset default; the getter does no range check, so other negative values
            /// also pass through.
            /// </summary>
            [Description("The maximum number of execution logs to retain for each server. Set to -1 to keep all logs.")]
            public static int LogRetentionPerServer { get => ReadInt32() ?? -1; set => WriteValue(value); }

            /// <summary>
            /// Defaults to false when ReadBoolean returns null.
            /// </summary>
            [Description("When set, SSH agents use the alternate SSH library instead of libssh2.")]
            public static bool UseAlternateSshLibrary { get => ReadBoolean() ?? false; set => WriteValue(value); }
        }

        #endregion

        #region Extensions

        public sealed class Extensions : OtterConfig<Extensions>
        {
            private Extensions()
            {
            }

            [Description("The full path of the extensions library on the Otter server.")]
            public static string ExtensionsPath
            {
                get
                {
                    // Uses ReadPath rather than ReadValue; the stored path wins only when it is
                    // not null, empty or whitespace.
                    var path = ReadPath();
                    if (!string.IsNullOrWhiteSpace(path))
                        return path;

                    // Linux gets a fixed default directory; every other platform gets an empty
                    // string rather than null, so callers must test for empty.
                    if (PrivobexLib.IsLinux)
                        return "/var/otter/extensions";
                    else
                        return string.Empty;
                }
                set => WriteValue(value);
            }

            [Description("Extensions in this path are included with the product and are used as a fallback when not available in the extensions library path.")]
            public static string BuiltInExtensionsPath
            {
                get
                {
                    // Same fallback order as ExtensionsPath: a non-blank stored path first, then a
                    // fixed Linux directory, otherwise an empty string.
                    var path = ReadPath();
                    if (!string.IsNullOrWhiteSpace(path))
                        return path;

                    if (PrivobexLib.IsLinux)
                        return "/usr/local/otter/dist-extensions";
                    else
                        return string.Empty;
                }
                set => WriteValue(value);
            }

            [Description("URL of the ProGet universal feed that contains available extensions.")]
            public static string UpdateFeedUrl { get => AH.CoalesceString(ReadValue(), "https://feed.example/upack/Extensions/"); set => WriteValue(value); }

            /// <summary>
            /// No default in the getter, so an unset value comes back exactly as ReadValue returns
            /// it.
            /// </summary>
            [Description("Overrides the default extension extension cache location.")]
            public static string CommonCachePath { get => ReadValue(); set => WriteValue(value); }
        }

        #endregion

        #region InfrastructureSync

        public sealed class InfrastructureSync : OtterConfig<InfrastructureSync>
        {
            /// <summary>
            /// Enabled and DryRun both default to false, and ShowBanner defaults to true, when
            /// nothing is stored.
            /// </summary>
            [Description("Indicates whether automatic infrastructure synchronization is enabled.")]
            public static bool Enabled { get => ReadBoolean() ?? false; set => WriteValue(value); }
            [Description("The secure resource name used to connect to the synchronization source.")]
            public static string SecureResourceName { get => ReadValue(); set => WriteValue(value); }
            /// <summary>
            /// Falls back to 60 seconds when unset; the getter does not reject zero or negative
            /// values.
            /// </summary>
            [Description("The frequency (in seconds) of polling when a synchronization source is specified.")]
            public static int Frequency { get => ReadInt32() ?? 60; set => WriteValue(value); }
            [Description("Determines whether the infrastructure synchronization background task should execute in dry-run mode and not make any changes to the system.")]
            public static bool DryRun { get => ReadBoolean() ?? false; set => WriteValue(value); }
            [Description("Indicates whether automatic infrastructure synchronization banners should be shown on servers, roles, and environments pages.")]
            public static bool ShowBanner { get => ReadBoolean() ?? true; set => WriteValue(value); }
        }

        #endregion

        #region Licensing

        public sealed class Licensing : OtterConfig<Licensing>
        {
            private Licensing()
            {
            }

            /// <summary>
            /// Key and ActivationCode coalesce to an empty string, so readers never receive null
            /// from either property.
            /// </summary>
            [Description("The license key.")]
            public static string Key { get => ReadValue() ?? ""; set => WriteValue(value); }
            [Description("The activation code.")]
            public static string ActivationCode { get => ReadValue() ?? ""; set => WriteValue(value); }
            /// <summary>
            /// Defaults to true when unset; the edition check described here is not done in this
            /// getter.
            /// </summary>
            [Description("Indicates that Express Edition information panels should be displayed in the UI. This value is ignored for Enterprise or Trial editions of Otter.")]
            public static bool ShowExpressEditionNotices { get => ReadBoolean() ?? true; set => WriteValue(value); }
        }

        #endregion

        #region Onboarding

        public sealed class Onboarding : OtterConfig<Onboarding>
        {
            private Onboarding()
            {
            }

            /// <summary>
            /// Also serves as the fallback for OnboardingDisabled, so writing it changes that flag
            /// too when OnboardingDisabled has no stored value.
            /// </summary>
            [Undisclosed]
            public static bool BuiltInDemoComplete { get => ReadBoolean() ?? false; set => WriteValue(value); }

            [Undisclosed]
            public static bool OnboardingDisabled
            {
                // With nothing stored, the result mirrors BuiltInDemoComplete: if the demo was
                // marked complete, onboarding reads as disabled without ever being written.
                get => ReadBoolean() ?? BuiltInDemoComplete;
                set
                {
                    // The new value is stored first, so later reads no longer fall back to
                    // BuiltInDemoComplete even after that flag is reset below.
                    WriteValue(value);
                    // Only turning onboarding back on clears progress; setting true leaves the
                    // demo flags untouched.
                    if (!value)
                    {
                        HasRunPsDemoJob = false;
                        HasRunJobTemplateJob = false;
                        HasRunOtterScriptDemoJob = false;
                        // Reset last, after the three job flags, so every demo step reads as not
                        // done once onboarding is re-enabled.
                        BuiltInDemoComplete = false;
                    }
                }
            }
            /// <summary>
            /// Each HasRun flag defaults to false and is reset by the OnboardingDisabled setter
            /// when it is set to false.
            /// </summary>
            [Undisclosed]
            public static bool HasRunPsDemoJob { get => ReadBoolean() ?? false; set => WriteValue(value); }
            [Undisclosed]
            public static bool HasRunJobTemplateJob { get => ReadBoolean() ?? false; set => WriteValue(value); }
            [Undisclosed]
            public static bool HasRunOtterScriptDemoJob { get => ReadBoolean() ?? false; set => WriteValue(value); }
        }

        #endregion

        #region Proxy

        public sealed class Proxy : OtterConfig<Proxy>
        {
            private Proxy()
            {
            }

            /// <summary>
            /// Enabled and UseDefault both default to true, so with nothing stored CreateFromConfig
            /// returns the system proxy.
            /// </summary>
            [Description("Determines whether Otter should use a web proxy.")]
            public static bool Enabled { get => ReadBoolean() ?? true; set => WriteValue(value); }
            [Description("Determines whether Otter should use the system default web proxy; the Enabled setting must be set to true for this value to be considered.")]
            public static bool UseDefault { get => ReadBoolean() ?? true; set => WriteValue(value); }
            [Description("Determines whether Otter should bypass the web proxy for local addresses and the Enabled setting must be set to true for this value to be considered.")]
            public static bool BypassOnLocal { get => ReadBoolean() ?? false; set => WriteValue(value); }
            [Description("The host name or IP address of the proxy server.")]
            public static string Host { get => ReadValue(); set => WriteValue(value); }
            [Description("The port number used to connect to the proxy server.")]
            public static int Port { get => ReadInt32() ?? 80; set => WriteValue(value); }
            [Description("The username used to authenticate with the proxy server.")]
            public static string UserName { get => ReadValue(); set => WriteValue(value); }
            [Description("The password used to authenticate with the proxy server.")]
            public static string Password { get => ReadValue(); set => WriteValue(value); }
            /// <summary>
            /// ReadArray supplies the list that CreateFromConfig assigns straight to
            /// WebProxy.BypassList.
            /// </summary>
            [Description("A newline-separated list of URLs that will bypass the proxy server.")]
            public static string[] BypassUrls { get => ReadArray(); set => WriteArray(value); }

            /// <summary>
            /// Builds the proxy from current settings on each call; returns null when proxying is
            /// disabled, which callers must handle.
            /// </summary>
            public static System.Net.IWebProxy CreateFromConfig()
            {
                if (Enabled)
                {
                    // UseDefault takes priority over Host, Port and credentials; when it is true
                    // those settings are not read.
                    if (UseDefault)
                    {
                        return System.Net.WebRequest.GetSystemWebProxy();
                    }
                    else
                    {
                        // A custom proxy uses an http URI from Host and Port, where Port falls
                        // back to 80; credentials are attached from UserName and Password even
                        // when both are unset.
                        return new System.Net.WebProxy
                        {
                            BypassProxyOnLocal = BypassOnLocal,
                            BypassList = BypassUrls,
                            Address = new UriBuilder("http", Host, Port).Uri,
                            Credentials = new System.Net.NetworkCredential(UserName, Password)
                        };
                    }
                }
                else
                {
                    // Null here means no proxy object at all, not the system default.
                    return null;
                }
            }
        }

        #endregion

        #region Service

        public sealed class Service : OtterConfig<Service>
        {
            private Service()
            {
            }

            [Description("The name of the service, or INEDOOTTERSVC if none is specified.")]
            public static string Name { get => AH.CoalesceString(ReadValue(), "INEDOOTTERSVC"); set => WriteValue(value); }
            /// <summary>
            /// Browsable(false) hides this from property grids that honour BrowsableAttribute; the
            /// second argument to AH.CoalesceString is chosen by OS, a loopback TCP endpoint on
            /// Linux and a pipe endpoint elsewhere.
            /// </summary>
            [Browsable(false)]
            public static string MessengerEndpoint { get => AH.CoalesceString(ReadValue(), PrivobexLib.IsLinux ? "tcp://127.0.0.1:5000" : "pipe://otter-ctrl"); set => WriteValue(value); }
            /// <summary>
            /// The getter returns the stored value with no generation of its own; creating the key
            /// on first use is not done in this property.
            /// </summary>
            [Description("This key is used to encrypt communications between the Privobex service and web applications. It "
                + "is generated automatically on first use. To regenerate, clear this field and restart the service and "
                + "web applications.")]
            public static string MessengerEncryptionKey { get => ReadValue(); set => WriteValue(value); }
            [Browsable(false)]
            public static bool HighAvailabilityMode { get => ReadBoolean() ?? false; set => WriteValue(value); }
            /// <summary>
            /// Defaults 5 here and 30 for FailoverHeartbeat when unset; no unit is stated in code
            /// and neither value is range-checked.
            /// </summary>
            [Browsable(false)]
            public static int FailoverStaleTimer { get => ReadInt32() ?? 5; set => WriteValue(value); }
            [Browsable(false)]
            public static int FailoverHeartbeat { get => ReadInt32() ?? 30; set => WriteValue(value); }
        }

        #endregion

        #region ServiceUrls

        public sealed class ServiceUrls : OtterConfig<ServiceUrls>
        {
            private ServiceUrls()
            {
            }

            [Description("The URL used for automatic license activation. If not set, automatic activation will not be "
                + "attempted, and product activation must be performed manually by visiting https://portal.example. The "
                + "original value is: https://portal.example/services/v1/activate")]
            public static string LicenseActivation { get => AH.CoalesceString(ReadValue(), "https://portal.example/services/v1/activate"); set => WriteValue(value); }
            [Description("The URL used for requesting an Otter license. If not set, an Otter license will need to be "
                + "generated manually by visiting https://portal.example. The original value is: "
                + "https://portal.example/services/v1/request-keys")]
            public static string LicenseRequest { get => AH.CoalesceString(ReadValue(), "https://portal.example/services/v1/request-keys"); set => WriteValue(value); }
            [Description("The URL used for product updates. The default is: "
                + "https://portal.example/services/legacy/updates/otter")]
            public static string ProductUpdates { get => AH.CoalesceString(ReadValue(), "https://portal.example/services/legacy/updates/otter"); set => WriteValue(value); }
            /// <summary>
            /// Unlike the other URLs in this group, the getter is not passed through
            /// AH.CoalesceString with a literal, so an unset feed has no fallback.
            /// </summary>
            [Description("The URL used for the Privobex News RSS feed. The original value is: https://news.example/rss.xml")]
            public static string PrivobexNewsRss { get => ReadValue(); set => WriteValue(value); }
        }

        #endregion

        #region Smtp

        public sealed class Smtp : OtterConfig<Smtp>
        {
            private Smtp()
            {
            }

            /// <summary>
            /// No default host; CreateClient passes this straight to the SmtpClient constructor.
            /// </summary>
            [Description("The host name or IP address of the SMTP server.")]
            public static string Host { get => ReadValue(); set => WriteValue(value); }
            [Description("The port number used to connect to the SMTP server; the default is 25.")]
            public static int Port { get => ReadInt32() ?? 25; set => WriteValue(value); }
            [Description("The username used to authenticate with the SMTP server. If a username is not supplied, Otter will use the identity that hosts the "
                + "web server or service to authenticate.")]
            public static string UserName { get => ReadValue(); set => WriteValue(value); }
            [Description("The password used to authenticate with the SMTP server.")]
            public static string Password { get => ReadValue(); set => WriteValue(value); }
            [Description("Determines whether SSL is used to connect to the SMTP server.")]
            public static bool EnableSSL { get => ReadBoolean() ?? false; set => WriteValue(value); }
            [Description("The \"from\" address of any emails sent from the system.")]
            public static string FromAddress { get => ReadValue(); set => WriteValue(value); }
            [Description("The \"from\" name of any emails sent from the system.")]
            public static string FromName { get => ReadValue(); set => WriteValue(value); }
            /// <summary>
            /// Stored in seconds; CreateClient converts it to milliseconds.
            /// </summary>
            [Description("The number of seconds before the SMTP client should timeout; the default is 15.")]
            public static int Timeout { get => ReadInt32() ?? 15; set => WriteValue(value); }

            public static System.Net.Mail.SmtpClient CreateClient()
            {
                // SmtpClient.Timeout takes milliseconds, hence the multiply by 1000: the default
                // 15 becomes 15000.
                var client = new System.Net.Mail.SmtpClient(Host, Port)
                {
                    DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.Network,
                    Timeout = Timeout * 1000,
                    EnableSsl = EnableSSL
                };

                // Read once into a local so the blank check and the credential use the same value.
                var userName = UserName;
                // Credentials are set only for a non-blank user name; otherwise the client's
                // credential settings are left as constructed.
                if (!string.IsNullOrWhiteSpace(userName))
                {
                    client.Credentials = new System.Net.NetworkCredential(userName, Password);
                }

                return client;
            }

            /// <summary>
            /// MailAddress throws when FromAddress is null, empty or malformed, so this fails until
            /// a valid sender is configured; no recipients or body are set here.
            /// </summary>
            public static System.Net.Mail.MailMessage CreateMessage()
            {
                return new System.Net.Mail.MailMessage
                {
                    From = new System.Net.Mail.MailAddress(FromAddress, FromName)
                };
            }
        }

        #endregion

        #region Updates

        public sealed class Updates : OtterConfig<Updates>
        {
            private Updates()
            {
            }

            /// <summary>
            /// Defaults to true, so update checks run unless explicitly turned off.
            /// </summary>
            [Description("Determines whether update checks should occur from the Otter service. The default value is true.")]
            public static bool PerformUpdateChecks { get => ReadBoolean() ?? true; set => WriteValue(value); }
            [Description("Specifies whether update checks should show a notification when a newer beta version has been released.")]
            public static bool IncludeBeta { get => ReadBoolean() ?? false; set => WriteValue(value); }
            [Description("Specifies the version number that, when equal to the most recently released version, is hidden from the UI.")]
            [Undisclosed]
            public static string SkipVersion { get => ReadValue(); set => WriteValue(value); }
            /// <summary>
            /// HideUntil and LastUpdateCheck have no default, so null from ReadDateTime means never
            /// set.
            /// </summary>
            [Description("Specifies the time (UTC) that the update notification should not be shown in the UI.")]
            [Undisclosed]
            public static DateTime? HideUntil { get => ReadDateTime(); set => WriteValue(value); }
            [Description("Contains the latest updates information, which is base-64 encoded and gzipped.")]
            [Undisclosed]
            public static string LatestUpdates { get => ReadValue(); set => WriteValue(value); }
            [Description("Specifies the last time (UTC) Otter checked for an update.")]
            [Undisclosed]
            public static DateTime? LastUpdateCheck { get => ReadDateTime(); set => WriteValue(value); }
        }

        #endregion

        #region Web

        public sealed class Web : OtterConfig<Web>
        {
            private Web()
            {
            }

            /// <summary>
            /// Defaults to false when unset.
            /// </summary>
            [Description("Indicates whether Windows Integrated Authentication should be used instead of forms-based authentication. This value should "
                + "normally be set to \"false\" if UserDirectoryId is set to 1. If set to \"true\" with UserDirectoryId > 1, entering login credentials is not required. "
                + "IIS-hosted instances require additional configuration, consult the Otter documentation for more information.")]
            public static bool IntegratedAuthenticationEnabled { get => ReadBoolean() ?? false; set => WriteValue(value); }
            /// <summary>
            /// Falls back to 1 when unset; the getter accepts any integer, including ones outside
            /// the listed IDs.
            /// </summary>
            [Description("The integer ID of the user directory used by the web application. Valid values are: 1 = built-in, 2 = LDAP, 3 = Active Directory Multiple Domain Forest.")]
            public static int UserDirectoryId { get => ReadInt32() ?? 1; set => WriteValue(value); }

            [Description("If set to \"true\", a notification-bar alert will not be dispatched if the service is stopped. This is intended for internal/development purposes only.")]
            [Undisclosed]
            public static bool IgnoreServiceWarning { get => ReadBoolean() ?? false; set => WriteValue(value); }
            [Description("Determines whether a friendly error page is displayed instead of the default ASP.NET yellow screen.")]
            public static bool DisplayFriendlyErrorPage { get => ReadBoolean() ?? true; set => WriteValue(value); }
            /// <summary>
            /// Hidden from property grids by Browsable(false); defaults to false.
            /// </summary>
            [Browsable(false)]            
            public static bool LoadBalancingMode { get => ReadBoolean() ?? false; set => WriteValue(value); }

            /// <summary>
            /// The blank line between attributes has no effect; both Description and Undisclosed
            /// apply to UsePreviewEditor.
            /// </summary>
            [Description("Use OtterScript Visual Editor v2 and Monaco based text editor")]

            [Undisclosed]
            public static bool UsePreviewEditor { get => ReadBoolean() ?? false; set => WriteValue(value); }
        }

        #endregion
    }
}
