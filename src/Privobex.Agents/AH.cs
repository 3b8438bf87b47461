using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Text.RegularExpressions;
using Assembly = System.Reflection.Assembly;

namespace Privobex
{
    /// <summary>
    /// Defines static methods that do helpful things.
    /// </summary>
    public static class AH
    {
        // conversions
        private const int SecondsPerMinute = 60;
        /// <summary>
        /// Derived units: an hour is 3600 seconds, a day 86400, and a "month" is fixed at 30 days
        /// (2592000 seconds), so month and year bands are approximate.
        /// </summary>
        private const int SecondsPerHour = SecondsPerMinute * 60;
        private const int SecondsPerDay = SecondsPerHour * 24;
        private const int SecondsPerMonth = SecondsPerDay * 30;

        /// <summary>
        /// Converst a string to datetime
        /// </summary>
        /// <param name="dateTimeString">String to convert</param>
        /// <returns>null if invalid</returns>
        public static DateTime? ParseDate(string dateTimeString)
        {
            // TryParse uses the current culture, so the same string can parse differently, or
            // fail, on machines with other regional settings.
            DateTime result;
            return DateTime.TryParse(dateTimeString, out result) ? (DateTime?)result : null;
        }

        /// <summary>
        /// Converts a DateTime to a friendly "ago" string that will say things like: 2 days ago, 1 hour ago, one year ago
        /// </summary>
        /// <param name="referenceFromDate">Date you want to compare</param>
        /// <param name="toDate">Date to compare to</param>
        /// <returns>Returns N hours ago, N days ago, etc according to pattern. Empty string is returned if the input is invalid.</returns>
        public static string RelativeDate(DateTime? referenceFromDate, DateTime? toDate)
        {
            // Either date missing yields an empty string, never an exception.
            if (referenceFromDate == null || toDate == null)
                return String.Empty;

            // Equal dates count as past, so a zero span reads "today" with the "ago" wording
            // unused.
            bool isFuture = toDate > referenceFromDate;

            // The span is always taken as positive so one set of thresholds serves past and
            // future.
            TimeSpan span = isFuture ?
                toDate.Value.Subtract(referenceFromDate.Value) :
                referenceFromDate.Value.Subtract(toDate.Value);

            string futureDescriptor = isFuture ? "from now" : "ago";

            // Anything under 24 hours is "today", even if the two dates fall on different calendar
            // days.
            if (span.TotalSeconds < SecondsPerDay)
                return "today";

            // Spans of 24 to 48 hours give "tomorrow" or "yesterday" depending on direction.
            if (span.TotalSeconds < (SecondsPerDay * 2))
                return isFuture ? "tomorrow" : "yesterday";

            // Under 30 days reports whole days, e.g. a span of 10 days 5 hours gives "10 days
            // ago".
            if (span.TotalSeconds < (SecondsPerMonth))
                return string.Format("{0} days {1}", span.Days, futureDescriptor);

            // Up to 360 days (12 thirty-day months) is reported in months, not 365.
            if (span.TotalSeconds < (SecondsPerMonth * 12))
            {
                // Whole thirty-day months rounded down; 59 days gives 1, which falls to "one
                // month".
                int months = Convert.ToInt32(Math.Floor((double)span.Days / 30));
                if (months > 1)
                    return months.ToString() + " months " + futureDescriptor;
                else
                    return "one month " + futureDescriptor;
            }

            // Beyond 360 days years are counted in 365-day units, so 362 days gives 0 years and
            // still reads "one year".
            int years = Convert.ToInt32(Math.Floor((double)span.Days / 365));

            // Both 0 and 1 years read "one year"; only 2 or more use the count.
            if (years > 1)
                return years.ToString() + " years " + futureDescriptor;
            else
                return "one year " + futureDescriptor;
        }

        /// <summary>
        /// Converts a string to an integer
        /// </summary>
        /// <param name="intString">Int string to convert</param>
        /// <returns>null if invalid</returns>
        public static int? ParseInt(string intString)
        {
            // Returns null for null, empty, non-numeric or out-of-range input instead of throwing.
            int result;
            return int.TryParse(intString, out result) ? (int?)result : null;
        }

        /// <summary>
        /// Compares two objects and returns null if they are equal, or the value of A if they are different.
        /// a = 5, b = 5 returns null
        /// a = 5, b = 6 returns 5
        /// a = 5, b = null returns null
        /// a = null, b = 5 returns null
        /// a = null, b = null returns null
        /// a = 5, b = DBNull returns null
        /// a = DBNull, b = DBNull returns null
        /// </summary>
        /// <param name="a">Type to compare and return if different</param>
        /// <param name="b">Type to compare</param>
        /// <returns>Type returned is the source type</returns>
        public static object NullIf(object a, object b)
        {
            // Any null or DBNull on either side returns null, so a null b never passes a through.
            if (a == null || Convert.IsDBNull(a) || b == null || Convert.IsDBNull(b) || a.Equals(b))
                return null;
            return a;
        }

        /// <summary>
        /// Compares two nullable types returning the first if the two are not equal
        /// </summary>
        /// <typeparam name="T">Struct to compare</typeparam>
        /// <param name="a">Type to compare and return if different</param>
        /// <param name="b">Type to compare</param>
        /// <returns>returns same type as A</returns>
        public static T? NullIf<T>(T? a, T? b) where T : struct
        {
            // A missing b also yields null, matching the object overload.
            if (a == null || b == null || a.Equals(b))
                return null;
            return a;
        }

        /// <summary>
        /// Compares a value with a nullable value returning the first if the two are not equal
        /// </summary>
        /// <typeparam name="T">Struct to compare</typeparam>
        /// <param name="a">Value to compare and return if different</param>
        /// <param name="b">Value to compare</param>
        /// <returns>returns A as a nullable value, or null</returns>
        public static T? NullIf<T>(T a, T? b) where T : struct
        {
            // Only b can be null here; a is boxed into the nullable result when the two differ.
            if (b == null || a.Equals(b))
                return null;
            return a;
        }

        /// <summary>
        /// Compares two nullable types returning the first if the two are not equal
        /// </summary>
        /// <param name="a">Type to compare and return if different</param>
        /// <param name="b">Type to compare</param>
        /// <returns>Returns string A or null </returns>
        public static string NullIf(string a, string b)
        {
            // Routes through the object overload so string equality and null rules are the same;
            // the cast back cannot fail for string input.
            return NullIf((object)a, (object)b) as string;
        }


        /// <summary>
        /// Coalesces (Null/Empty-Coalescing) an array of strings and returns the first non-empty object instance in the list, or null if all values are null/empty.
        /// </summary>
        /// <param name="args">Strings to test for null/empty and return if result</param>
        /// <returns>A reference to the first input object that is not null or empty, or null if none exist.</returns>
        public static string CoalesceStr(params string[] args)
        {
            // A null args array throws when enumerated; null and empty entries are skipped in
            // order.
            foreach (string arg in args)
            {
                // ToString on a string returns the same value; the null check avoids a call on
                // null.
                string str = (arg != null) ? arg.ToString() : null;
                if (!String.IsNullOrEmpty(str))
                {
                    return str;
                }
            }
            return null;
        }

        /// <summary>
        /// Concatenates objects but returns empty string if any Null\Empty(String) or DBNull.Value exists
        /// </summary>
        /// <param name="args">Any series of objects</param>
        /// <returns>a series of concatenated objects or empty string</returns>
        public static string ConcatNE(params object[] args)
        {
            // Unlike CoalesceStr, a null array is rejected explicitly.
            if (args == null)
                throw new ArgumentNullException("args");
            // One null, DBNull or empty-string argument blanks the whole result; whitespace
            // strings still count as values.
            return (args.Any(a => Convert.IsDBNull(a) || a == null || (String.Empty.Equals(a)))) ? String.Empty : String.Concat(args);
        }

        /// <summary>
        /// C#6 Switch Statement IN C#4.0. A faster alternative to reimplementation IF (else if)* ELSE
        /// </summary> 
        /// <typeparam name="TArg"></typeparam>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="input"></param>
        /// <returns>Switch Block</returns>
        [Undisclosed]
        public static IDefaultSwitch<TArg, TResult> Switch<TArg, TResult>(TArg input)
        {
            // Passing null makes the two-argument overload fall back to the default equality
            // comparer.
            return Switch<TArg, TResult>(input, null);
        }


        /// <summary>
        /// C#6 Switch Statement IN C#4.0.
        /// A faster alternative to reimplementation IF (else if)* ELSE
        /// </summary>
        /// <param name="comparer"><see cref="EqualityComparer{T}.Default"/></param>
        /// <param name="input"><see cref="SwitchBlock{TArg,TResult}"/></param>
        /// <returns>Switch Block</returns>
        [Undisclosed]
        public static IDefaultSwitch<TArg, TResult> Switch<TArg, TResult>(TArg input, IEqualityComparer<TArg> comparer)
        {
            if (comparer == null) comparer = EqualityComparer<TArg>.Default;

            // Each call builds a new mutable block, so a chain must not be shared or reused across
            // threads.
            return new SwitchBlock<TArg, TResult>(input, comparer);
        }

        /// <summary>
        /// The switch block(backing) for <see cref="AH.Switch{TArg, TResult}(TArg)"/> 
        /// </summary>
        /// <see cref="IDefaultSwitch{TArg,TResult}"/>
        private sealed class SwitchBlock<TArg, TResult> : IDefaultSwitch<TArg, TResult>, ISwitch<TArg, TResult>
        {
            /// <summary>
            /// The input is fixed at construction; every Case compares against this single value.
            /// </summary>
            private TArg input;
            private IEqualityComparer<TArg> comparer;

            /// <summary>
            /// Use to get the default value of the switch block.
            /// </summary> 
            private Func<TResult> getDefaultValue;

            /// <summary>
            /// Use to get the correct result for the switch block.
            /// </summary> 
            private Func<TResult> getResult;

            #region CTOR

            public SwitchBlock(TArg input, IEqualityComparer<TArg> comparer)
            {
                this.input = input;
                this.comparer = comparer;
            }

            #endregion

            #region Public API

            IDefaultSwitch<TArg, TResult> IDefaultSwitch<TArg, TResult>.Case(TArg value, TResult result)
            {
                // Eager result is wrapped in a closure so both overloads share one matching path.
                return Case(value, () => result);
            }

            IDefaultSwitch<TArg, TResult> IDefaultSwitch<TArg, TResult>.Case(TArg value, Func<TResult> getResult)
            {
                return Case(value, getResult);
            }

            /// <summary>
            /// A later Default replaces an earlier one; only the last set is used by End.
            /// </summary>
            ISwitch<TArg, TResult> IDefaultSwitch<TArg, TResult>.Default(TResult result)
            {
                // The value was already evaluated by the caller; only the Func overload is lazy.
                this.getDefaultValue = () => result;
                return this;
            }

            ISwitch<TArg, TResult> IDefaultSwitch<TArg, TResult>.Default(Func<TResult> getResult)
            {
                // Rejected here so End never invokes a null delegate.
                if (getResult == null) throw new ArgumentNullException("getResult");

                this.getDefaultValue = getResult;
                return this;
            }

            ISwitch<TArg, TResult> ISwitch<TArg, TResult>.Case(TArg value, TResult result)
            {
                return Case(value, () => result);
            }

            ISwitch<TArg, TResult> ISwitch<TArg, TResult>.Case(TArg value, Func<TResult> getResult)
            {
                return Case(value, getResult);
            }

            /// <summary>
            /// End the Switch Statement, return the correct result or a nasty exception if not handled 
            /// </summary>
            /// <returns>Correct Result</returns>
            /// <exception cref="InvalidOperationException" />
            TResult ISwitch<TResult>.End() 
            {
                // A matched case always wins over the default, whatever order they were added in.
                if (this.getResult != null) return this.getResult();
                if (this.getDefaultValue != null) return this.getDefaultValue();

                // Reached only when no case matched and no default was supplied.
                throw new InvalidOperationException(string.Format("Value {0} is not valid.", input));
            }

            #endregion

            #region Internal Methods

            /// <summary>
            /// Process case and configure produce case 
            /// </summary>
            /// <param name="value"></param>
            /// <param name="getResult"></param>
            /// <returns></returns>
            private SwitchBlock<TArg, TResult> Case(TArg value, Func<TResult> getResult)
            {
                // Null delegates are rejected even for cases that do not match.
                if (getResult == null) throw new ArgumentNullException("getResult");

                // First match wins: once getResult is set, later cases are not compared.
                if (this.getResult == null && comparer.Equals(input, value))
                {
                    this.getResult = getResult;
                }

                return this;
            }

            #endregion
        }

        /// <summary>
        /// C#6 Switch Statement IN C#4.0.
        /// A faster alternative to reimplementation IF (else if)* ELSE
        /// </summary>
        /// <see cref="Switch{TArg,TResult}(TArg,System.Collections.Generic.IEqualityComparer{TArg})"/>
        [Undisclosed]
        public interface IDefaultSwitch<TArg, TResult> : ISwitch<TResult>
        {
            /// <summary>
            /// Evidentiary case: value result pair. Result type can be anything object or function
            /// <remarks>When using functions everything's lazy, only the right case get evaluated.</remarks>
            /// </summary>
            IDefaultSwitch<TArg, TResult> Case(TArg value, TResult result);

            /// <summary>
            /// Evidentiary case: value result pair. Result type can be anything object or function
            /// <remarks>When using functions everything's lazy, only the right case get evaluated.</remarks>
            /// </summary>
            IDefaultSwitch<TArg, TResult> Case(TArg value, Func<TResult> getResult);

            /// <summary>Default case or value not found <see cref="Switch{Arg,TResult}(Arg)"/>
            /// Use to preceding statement if value is not found with the hope, the result is not null
            /// <remarks>Lazy when used with functions, else eager evaluation like a traditional switch statement</remarks>
            /// </summary> 
            ISwitch<TArg, TResult> Default(TResult result);

            /// <summary>Default case or value not found <see cref="Switch{Arg,TResult}(Arg)"/>
            /// Use to precede statement if value is not found with the hope, the result is not null
            /// <remarks>Lazy when used with functions, else eager evaluation like a traditional switch statement</remarks>
            /// </summary> 
            ISwitch<TArg, TResult> Default(Func<TResult> getResult);
        }

        /// <summary>
        ///  C#6 Switch Statement IN C#4.0.
        ///  A faster alternative to reimplementation IF (else if)* ELSE
        /// </summary> 
        [Undisclosed]
        public interface ISwitch<TResult>
        {
            /// <summary>
            /// End the Statement and evaluate
            /// <remarks>No matching case and no default case => InvalidOperationException</remarks>
            /// </summary>
            TResult End();
        }

        /// <summary>
        ///  C#6 Switch Statement IN C#4.0.
        ///  A faster alternative to reimplementation IF (else if)* ELSE
        /// </summary>
        [Undisclosed]
        public interface ISwitch<TArg, TResult> : ISwitch<TResult>
        {
            /// <summary>
            /// Evidentiary case: TArg result pair. Result type can be anything object or function
            /// <remarks>When using functions everything's lazy, only the right case get evaluated.</remarks>
            /// </summary>
            ISwitch<TArg, TResult> Case(TArg value, TResult result);

            /// <summary>
            /// Evidently case: TArg result pair. Result type can be anything object or function
            /// <remarks>When using functions everything's lazy, only the right case get evaluated.</remarks>
            /// </summary>
            ISwitch<TArg, TResult> Case(TArg value, Func<TResult> getResult);
        }

        internal static class UserAccounts
        {
            /// <summary>
            /// Group 1 is the optional domain before the last backslash-free prefix, group 2 the
            /// account name; ExplicitCapture makes only the numbered groups capture.
            /// </summary>
            private static readonly Regex reAccountNameWithDomain = new Regex(@"^((?<1>[^\\]*)\\)?(?<2>.+)$", RegexOptions.ExplicitCapture);

            /// <summary>
            /// Corrects built-in domain account names like "NT SERVICE\LocalSystem" to be "NT AUTHORITY\LocalSystem".
            /// </summary>
            /// <param name="userAccount">User account from the registry, for example.</param>
            public static void CanonicalizeAccountName(ref string userAccount)
            {
                // Null or empty names are left untouched.
                if (string.IsNullOrEmpty(userAccount))
                    return;

                // The pattern's second group requires at least one character, so any non-empty
                // input matches.
                var userAccountMatch = reAccountNameWithDomain.Match(userAccount);

                // Only the name part is compared, so any domain prefix is ignored.
                var userName = userAccountMatch.Groups[2].Value;

                // Both spellings of each account, with or without a space and in any case, map to
                // the same canonical name.
                if (string.Equals(userName, "LocalSystem", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(userName, "LOCAL SYSTEM", StringComparison.OrdinalIgnoreCase))
                    userAccount = @"NT AUTHORITY\LocalSystem";
                else if (string.Equals(userName, "NetworkService", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(userName, "NETWORK SERVICE", StringComparison.OrdinalIgnoreCase))
                    userAccount = @"NT AUTHORITY\NetworkService";
            }
        }

        /// <summary>
        /// Returns the first argument that is neither null nor empty, or null if none is.
        /// </summary>
        public static string CoalesceString(params string[] args) => CoalesceStr(args);
        /// <summary>
        /// Reverses data protection (DPAPI, machine scope) of a base64 value. A value that is not
        /// protected data is returned unchanged, so a plain-text value also works.
        /// </summary>
        public static string Unprotect(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            try
            {
                var bytes = System.Security.Cryptography.ProtectedData.Unprotect(Convert.FromBase64String(value), null, System.Security.Cryptography.DataProtectionScope.LocalMachine);
                return new System.Text.UTF8Encoding(false).GetString(bytes);
            }
            catch (Exception ex) when (ex is FormatException || ex is System.Security.Cryptography.CryptographicException)
            {
                return value;
            }
        }
        public static string Unprotect(System.Security.SecureString value)
        {
            if (value == null)
                return null;
            var ptr = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(value);
            try
            {
                return System.Runtime.InteropServices.Marshal.PtrToStringUni(ptr);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(ptr);
            }
        }
        /// <summary>
        /// Parses a string of hexadecimal digit pairs into bytes.
        /// </summary>
        public static byte[] ParseHex(string hex)
        {
            if (hex == null)
                throw new ArgumentNullException(nameof(hex));
            if (hex.Length % 2 != 0)
                throw new FormatException("A hex string must have an even number of digits.");
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = byte.Parse(hex.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
            return bytes;
        }
        /// <summary>
        /// True when both arrays are null, or both hold the same bytes in the same order.
        /// </summary>
        public static bool Equals(byte[] a, byte[] b)
        {
            if (a == null || b == null)
                return a == b;
            return a.Length == b.Length && a.SequenceEqual(b);
        }
    }
}
