using System;
using System.IO;
using System.Linq;
using System.Web;
using Inedo.Security;
using Privobex.Extensibility.UserDirectories;
using Privobex.Otter.Data;
using Privobex.Otter.Users;
using Privobex.Otter.Web;
using Privobex.Tests.Otter;
using Xunit;

namespace Privobex.Tests.OtterSecurity
{
    [Collection(OtterDatabaseCollection.Name)]
    public sealed class UserConfigTests : IDisposable
    {
        private readonly string user = "ann" + Guid.NewGuid().ToString("N").Substring(0, 8);

        private readonly object appPath = AppDomain.CurrentDomain.GetData(".appPath"), appVPath = AppDomain.CurrentDomain.GetData(".appVPath");

        /// <summary>
        /// A request in an application domain set up as an ASP.NET host sets it up (Mono's cache
        /// reads the application's configuration when an item expires).
        /// </summary>
        public UserConfigTests()
        {
            AppDomain.CurrentDomain.SetData(".appPath", Path.GetTempPath());
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
        }

        public void Dispose()
        {
            UserContext.SetContext(null);
            HttpContext.Current = null;
            AppDomain.CurrentDomain.SetData(".appPath", this.appPath);
            AppDomain.CurrentDomain.SetData(".appVPath", this.appVPath);
        }

        [Fact]
        public void SettingsAreStoredPerUserAndShapeDates()
        {
            UserContext.SetContext(new UserContext(new BasicUserInfo(this.user, null, null), null, null));
            UserConfig.ShortDateFormat = "yyyy/MM/dd";
            UserConfig.ShortTimeFormat = "HH:mm";
            UserConfig.DarkMode = true;

            Assert.Equal("yyyy/MM/dd", UserConfig.ShortDateFormat);
            Assert.True(UserConfig.DarkMode);
            Assert.Equal("yyyy/MM/dd", DB.UserConfiguration_GetUserConfiguration(this.user).Single(c => c.Key_Name == "ShortDateFormat").Value_Text);
            Assert.Equal("2001/02/03", WUtil.FormatUtcDateTime(new DateTime(2001, 2, 3, 12, 0, 0, DateTimeKind.Utc)));

            // "Today" is the user's day: pick a zone whose date differs from the server's.
            var now = DateTime.UtcNow;
            var tz = new[] { "Etc/GMT-14", "Etc/GMT+12" }.Select(TimeZoneInfo.FindSystemTimeZoneById).First(z => TimeZoneInfo.ConvertTimeFromUtc(now, z).Date != DateTime.Now.Date);
            UserConfig.TimeZone = tz;
            Assert.Equal(tz.Id, UserConfig.TimeZone.Id);
            Assert.Equal(TimeZoneInfo.ConvertTimeFromUtc(now, tz).ToString("HH:mm"), WUtil.FormatUtcDateTime(now));
            UserConfig.LongTimeFormat = "HH:mm:ss";
            var then = new DateTime(2001, 2, 3, 4, 5, 6, DateTimeKind.Utc);
            Assert.Equal(TimeZoneInfo.ConvertTimeFromUtc(then, tz).ToString("yyyy/MM/dd HH:mm:ss"), WUtil.FormatUtcDateTime(then, DateTimeFormat.Long));

            UserContext.SetContext(new UserContext(UserDirectory.AnonymousUser, null, null));
            UserConfig.ShortDateFormat = "dd.MM.yyyy";
            Assert.Null(UserConfig.ShortDateFormat);
            Assert.Empty(DB.UserConfiguration_GetUserConfiguration(UserDirectory.AnonymousUser.Name));
        }
    }
}
