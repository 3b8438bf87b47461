/*
 * Renders a DP time picker component. A .NET time format is converted to the client picker's
 * tokens with a regex, and the Text binding, converted format and width are passed as parameters.
 * Static helpers parse and format a TimeSpan with a given pattern, and TimeFromMidnight
 * round-trips Text through them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using Privobex.Web.ClientResources;

namespace Privobex.Web.DP
{
    public sealed class DpTimePicker : DpComponent
    {
        private static readonly Regex TimeFormatRegex;
        private static readonly string[] TimeFormatReplacements;

        static DpTimePicker()
        {
            // Kept as an ordered list, so the alternation tries the patterns in this order at each
            // position. Lookarounds stop a single h or H from matching inside hh or HH, giving
            // h→g, H→G, hh→h, HH→H, m or mm→i, s or ss→s, t or tt→a.
            var replacements = new Dictionary<string, string>
            {
                { @"(?<!h)h(?!h)", "g" },
                { @"(?<!H)H(?!H)", "G" },
                { @"hh", "h" },
                { @"HH", "H" },
                { @"m{1,2}", "i" },
                { @"s{1,2}", "s" },
                { @"t{1,2}", "a" },
            }.ToList();

            // Each pattern is wrapped in a numbered group (?<1>…), (?<2>…) and so on; with
            // ExplicitCapture only these groups capture, so group i+1 corresponds to replacement
            // index i.
            TimeFormatRegex = new Regex(
                string.Join(
                    "|",
                    from p in replacements.Select((p, i) => new { Pattern = p.Key, Replacement = "(?<" + (i + 1) + ">" + p.Key + ")" })
                    select p.Replacement
                ),
                RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant
            );

            TimeFormatReplacements = replacements.Select(p => p.Value).ToArray();
        }

        public DpTimePicker()
            : base("dp-timepicker")
        {
        }

        /// <summary>
        /// Defaults to the current culture's short time pattern at construction.
        /// </summary>
        public string TimeFormat { get; set; } = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
        public KoBindingExpression Text { get; set; }
        public int Width { get; set; } = 100;

        public TimeSpan? TimeFromMidnight
        {
            get => GetTimeFromMidnight((string)this.Text, this.TimeFormat);
            // Assigning formats the value with TimeFormat; null produces a null Text.
            set => this.Text = (KoBindingExpression)FormatTime(value, this.TimeFormat);
        }

        public static TimeSpan? GetTimeFromMidnight(string value, string format = null)
        {
            format = format ?? CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
            DateTime d;
            var timeformat = new DateTimeFormatInfo { ShortTimePattern = format };
            // Text that does not parse yields null; otherwise only the time of day is kept.
            return DateTime.TryParse(value, timeformat, DateTimeStyles.NoCurrentDateDefault, out d) ? d.TimeOfDay : (TimeSpan?)null;
        }

        public static string FormatTime(TimeSpan? value, string format = null)
        {
            format = format ?? CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
            // Adding the span to DateTime.MinValue lets a time-of-day format apply, and
            // lowercasing turns AM/PM into am/pm; for example, 13:30 with "h:mm tt" gives "1:30
            // pm".
            return (value == null) ? null : (DateTime.MinValue + value.Value).ToString(format).ToLower();
        }

        protected override void AddRequiredClientResources(IClientResourceHost host)
        {
            host.IncludeClientResource(ValdeTorCR.dp_timepicker);
        }

        protected override Dictionary<string, string> GetParameters()
        {
            return new Dictionary<string, string>
            {
                { "Text", (string)this.Text },
                { "TimeFormat", KoBindingExpression.Format(ConvertTimePattern(this.TimeFormat)) },
                { "Width", this.Width.ToString() },
            };
        }

        private static string ConvertTimePattern(string timePattern)
        {
            // Group 0 is the whole match, so the first successful group index above 0, minus one,
            // selects the replacement; "h:mm tt" becomes "g:i a" and "HH:mm" becomes "H:i".
            return TimeFormatRegex.Replace(timePattern, m => TimeFormatReplacements[m.Groups.Cast<Group>().Select((g, i) => g.Success ? i : 0).First(i => i > 0) - 1]);
        }
    }
}
