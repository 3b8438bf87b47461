/*
 * Formats timestamps and durations for web pages. UTC values are shifted into the user's
 * configured time zone, or the server's local zone when none is set, and rendered with the user's
 * own date and time formats, falling back to culture defaults. It also holds a check for
 * site-relative URLs and a per-request flag for integrated authentication.
 */
using System;
using System.Web;
using Privobex.Otter.Users;

namespace Privobex.Otter.Web
{
    public static class WUtil
    {
        public static string FormatUtcDateTime(DateTime? dateTime, DateTimeFormat format = DateTimeFormat.Full)
        {
            if (!dateTime.HasValue)
                return null;

            var localTime = dateTime.Value;

            var tz = UserConfig.TimeZone;
            if (tz != null)
                localTime = TimeZoneInfo.ConvertTimeFromUtc(localTime, tz);
            else
                localTime = localTime.ToLocalTime();

            if (format == DateTimeFormat.Short)
            {
                return GetShortDateString(localTime) + " " + GetShortTimeString(localTime);
            }
            else if (format == DateTimeFormat.Long)
            {
                return GetShortDateString(localTime) + " " + GetLongTimeString(localTime);
            }
            else
            {
                // Today is computed in the same zone as the value so that the day comparisons line
                // up.
                var now = tz != null ? TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, tz) : DateTime.Now;

                if (localTime.Year == now.Year)
                {
                    // Example: with now at 10 March 14:00, a value on 10 March shows only its
                    // time, one on 9 March shows "yesterday", and one on 2 February shows its
                    // date; values from other years fall through to the date.
                    return localTime.DayOfYear == now.DayOfYear ? GetShortTimeString(localTime) : localTime.DayOfYear == now.DayOfYear - 1 ? "yesterday" : GetShortDateString(localTime);
                }

                // default
                return GetShortDateString(localTime);
            }
        }
        /// <summary>
        /// UtcDateTime has Kind Utc, so the conversion above treats it as UTC directly.
        /// </summary>
        public static string FormatUtcDateTime(DateTimeOffset? dateTime, DateTimeFormat format = DateTimeFormat.Full) => FormatUtcDateTime(dateTime?.UtcDateTime, format);

        /// <summary>
        /// Gives "N/A" when the user is null or empty or there is no time; otherwise the result
        /// reads like "yesterday by admin" in Full format.
        /// </summary>
        public static string FormatFriendlyUserActionTime(string user, DateTime? dateTime, DateTimeFormat format = DateTimeFormat.Full) => string.IsNullOrEmpty(user) || !dateTime.HasValue ? "N/A" : FormatUtcDateTime(dateTime, format) + " by " + user;
        public static string FormatFriendlyUserActionTime(string user, DateTimeOffset? dateTime, DateTimeFormat format = DateTimeFormat.Full) => string.IsNullOrEmpty(user) || !dateTime.HasValue ? "N/A" : FormatUtcDateTime(dateTime, format) + " by " + user;

        /// <summary>
        /// The catch covers an invalid user format string or a failing settings read, falling back
        /// to the culture's short date.
        /// </summary>
        private static string GetShortDateString(DateTime time)
        {
            try
            {
                var format = UserConfig.ShortDateFormat;
                if (string.IsNullOrWhiteSpace(format))
                    return time.ToShortDateString();
                else
                    return time.ToString(format);
            }
            catch
            {
                return time.ToShortDateString();
            }
        }
        /// <summary>
        /// Same pattern as GetShortDateString, using the user's short time format.
        /// </summary>
        private static string GetShortTimeString(DateTime time)
        {
            try
            {
                var format = UserConfig.ShortTimeFormat;
                if (string.IsNullOrWhiteSpace(format))
                    return time.ToShortTimeString();
                else
                    return time.ToString(format);
            }
            catch
            {
                return time.ToShortTimeString();
            }
        }
        /// <summary>
        /// Same pattern, using the user's long time format.
        /// </summary>
        private static string GetLongTimeString(DateTime time)
        {
            try
            {
                var format = UserConfig.LongTimeFormat;
                if (string.IsNullOrWhiteSpace(format))
                    return time.ToLongTimeString();
                else
                    return time.ToString(format);
            }
            catch
            {
                return time.ToLongTimeString();
            }
        }

        /// <summary>
        /// True only for paths that begin with a single slash: "/jobs" passes, while "//host",
        /// "/\host", "jobs" and null or empty fail.
        /// </summary>
        public static bool IsLocalUrl(string url) => !string.IsNullOrEmpty(url) && url.StartsWith("/") && !url.StartsWith("//") && !url.StartsWith("/\\");

        public static class TimeSpan
        {
            public static string GetTimeSpanHtml(System.TimeSpan timeSpan)
            {
                // Example: 125.5 seconds gives "2min&nbsp;5.50s". Minutes are floored, and the
                // remainder keeps two decimals.
                double seconds = timeSpan.TotalMilliseconds / 1000;

                return string.Format(
                    "{0:0}min&nbsp;{1:0.00}s",
                    Math.Floor(seconds / 60), seconds % 60
                );
            }
            /// <summary>
            /// With no end time the span is shown as an emphasized N/A.
            /// </summary>
            public static string GetTimeSpanHtml(DateTime start, DateTime? end)
            {
                if (end.HasValue)
                    return GetTimeSpanHtml(end.Value - start);
                else
                    return "<em>N/A</em>";
            }

            public static string GetTimeSpanText(System.TimeSpan timeSpan)
            {
                double seconds = timeSpan.TotalMilliseconds / 1000;
                // Same layout as the HTML version, with a plain space instead of &nbsp;.
                return $"{Math.Floor(seconds / 60):0}min {seconds % 60:0.00}s";
            }
        }

        public static class Authentication
        {
            public static bool IsAuthenticatedUsingIntegratedAuthentication
            {
                // Reads false when there is no current request or the item was never set; the
                // setter does nothing outside a request.
                get => ((HttpContext.Current?.Items["IntegratedAuthInclused"] as bool?) ?? false);
                set
                {
                    if (HttpContext.Current != null)
                        HttpContext.Current.Items["IntegratedAuthInclused"] = value;
                }
            }
        }
    }
}
