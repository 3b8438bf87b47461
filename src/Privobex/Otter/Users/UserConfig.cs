/*
 * Stores per-user display preferences for the signed-in web user in the database, with a
 * five-minute cache for each user. Each public property reads or writes under a key equal to its
 * own name, which CallerMemberName supplies. Reads go through GetUserConfig, which loads all of a
 * user's values at once through ReadValues. Writes go straight to the database and then evict that
 * user's cached dictionary. With no HTTP context, no available user context, an anonymous user or
 * an empty user name, reads see no values and writes are dropped.
 */
using System;
using System.Collections.Immutable;
using System.Web.Caching;
using Privobex.Otter.Data;
using Privobex.Otter.Web.Security;

namespace Privobex.Otter.Users
{
    public static class UserConfig
    {
        private const string RootCacheKey = "CurrentUserConfig:";

        /// <summary>
        /// Returns null when the key is absent, because TryGetValue leaves the out value at its
        /// default.
        /// </summary>
        private static string ReadValue([System.Runtime.CompilerServices.CallerMemberName] string key = null)
        {
            GetUserConfig().TryGetValue(key, out var value);
            return value;
        }
        /// <summary>
        /// A null value is passed on to the database call as is; the TimeZone setter relies on this
        /// to clear its setting.
        /// </summary>
        private static void WriteValue(string value, [System.Runtime.CompilerServices.CallerMemberName] string key = null)
        {
            var cache = Privobex.Web.InedoHttpContext.Current;
            if (cache == null || !WebUserContext.IsAvailable || WebUserContext.IsAnonymous)
                return;

            var user = WebUserContext.UserInfo?.Name;
            if (string.IsNullOrEmpty(user))
                return;

            DB.UserConfiguration_SetValue(user, key, value);
            // Evicting the whole cached dictionary makes the next GetUserConfig reload from the
            // database, so the new value is seen at once and not only after the cache entry
            // expires.
            cache.Cache.Remove(RootCacheKey + user);
        }
        /// <summary>
        /// Yields null for missing or unparsable text; bool.TryParse ignores case, so it reads back
        /// the "True" and "False" that bool.ToString writes.
        /// </summary>
        private static bool? ReadBoolean([System.Runtime.CompilerServices.CallerMemberName] string key = null)
        {
            var value = ReadValue(key);
            if (!bool.TryParse(value, out var result))
                return null;

            return result;
        }
        private static void WriteValue(bool value, [System.Runtime.CompilerServices.CallerMemberName] string key = null)
        {
            WriteValue(value.ToString(), key);
        }
        /// <summary>
        /// The cache key joins RootCacheKey and the user name, so each user has a single cached
        /// dictionary.
        /// </summary>
        private static ImmutableDictionary<string, string> GetUserConfig()
        {
            var cache = Privobex.Web.InedoHttpContext.Current;
            if (cache == null || !WebUserContext.IsAvailable || WebUserContext.IsAnonymous)
                return ImmutableDictionary<string, string>.Empty;

            var user = WebUserContext.UserInfo?.Name;
            if (string.IsNullOrEmpty(user))
                return ImmutableDictionary<string, string>.Empty;

            var configuration = cache.Cache.Get(RootCacheKey + user) as ImmutableDictionary<string, string>;
            if (configuration == null)
            {
                configuration = ReadValues(user);

                // Cache.Add does not overwrite an entry that already exists, so if another request
                // cached this user first, this call still returns its own freshly read dictionary.
                cache.Cache.Add(
                    key: RootCacheKey + user,
                    value: configuration,
                    dependencies: null,
                    absoluteExpiration: DateTime.UtcNow.AddMinutes(5),
                    slidingExpiration: Cache.NoSlidingExpiration,
                    priority: CacheItemPriority.Normal,
                    onRemoveCallback: null
                );
            }

            return configuration;
        }
        /// <summary>
        /// Copies each row's Key_Name and Value_Text into an immutable dictionary; if a key
        /// repeats, the builder indexer keeps the last row's value.
        /// </summary>
        private static ImmutableDictionary<string, string> ReadValues(string userName)
        {
            var values = DB.UserConfiguration_GetUserConfiguration(userName);
            if (values.Count == 0)
                return ImmutableDictionary<string, string>.Empty;

            var builder = ImmutableDictionary.CreateBuilder<string, string>();
            foreach (var pair in values)
                builder[pair.Key_Name] = pair.Value_Text;

            return builder.ToImmutable();
        }

        // Note: the keys for configuration should be the same as the property names

        public static TimeZoneInfo TimeZone
        {
            // Tries the stored text first as a system time zone id and then as a serialized
            // TimeZoneInfo, returning null if both fail, so either form the setter writes reads
            // back.
            get
            {
                var value = ReadValue();
                if (string.IsNullOrWhiteSpace(value))
                    return null;

                try
                {
                    return TimeZoneInfo.FindSystemTimeZoneById(value);
                }
                catch
                {
                }

                try
                {
                    return TimeZoneInfo.FromSerializedString(value);
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                // The Id is stored when present, since FindSystemTimeZoneById resolves it; only a
                // zone with a blank Id is stored in serialized form.
                if (value == null)
                {
                    WriteValue(null);
                    return;
                }
                if (!string.IsNullOrWhiteSpace(value.Id))
                {
                    WriteValue(value.Id);
                    return;
                }
                WriteValue(value.ToSerializedString());
            }
        }
        public static string ShortDateFormat
        {
            get { return ReadValue(); }
            set { WriteValue(value); }
        }
        public static string ShortTimeFormat
        {
            get { return ReadValue(); }
            set { WriteValue(value); }
        }
        public static string LongTimeFormat
        {
            get { return ReadValue(); }
            set { WriteValue(value); }
        }
        public static bool DarkMode
        {
            // Missing or unparsable stored values read as false.
            get { return ReadBoolean() ?? false; }
            set { WriteValue(value); }
        }
        public static bool HideDarkModePrompt
        {
            get
            {
                // Anonymous users always get true, since values cannot be written for them.
                if (WebUserContext.IsAnonymous)
                    return true;
                else
                    return ReadBoolean() ?? false;
            }
            set { WriteValue(value); }
        }
    }
}
