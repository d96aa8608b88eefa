/*
 * Static helpers for several unrelated jobs: turning "HH:mm:ss" and "HHmm" style strings into
 * padded, elapsed or speakable times and into DateTime values, rounding numbers and times,
 * converting the clock to UK time, hashing view ids into stable names, reading enum names and the
 * calling assembly's product version, and seeding per-user Internet Explorer feature-control
 * registry values for the running executable. No method keeps mutable state. GetTimeFromStart
 * builds on GetDatetime and GetTwodigitFloatString, and GetSpeakableTime builds on
 * GetFormattedTime.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace ThirdRailsCore.Helpers
{
    public static class CommonUtils
    {
        public static readonly string apiSecret = "YOUR_API_SECRET";

        /// <summary>
        /// Left-pads a one-character result with "0", so 7 becomes "07" while 12 stays "12"; longer
        /// strings pass through unchanged.
        /// </summary>
        public static string GetTwodigitFloatString(float f)
        {
            string val = f.ToString();

            if (val.Length == 1)
            {
                val = '0' + val;
            }
            return val;
        }

        /// <summary>
        /// Both arguments are "HH:mm:ss". When the current hour is smaller than the start hour, the
        /// current time is placed on the next day, so start 23:50:00 and current 00:10:30 give
        /// "00:20:30".
        /// </summary>
        public static string GetTimeFromStart(string currentTimeStamp, string startTimeStamp)
        {
            string[] currentTimeStampArray = currentTimeStamp.Split(':');
            string[] startTimeStampArray = startTimeStamp.Split(':');
            int deltaDay = 0;
            if (Convert.ToInt32(currentTimeStampArray[0]) < Convert.ToInt32(startTimeStampArray[0]))
            {
                deltaDay = 1;
            }

            DateTime currentDatetime = GetDatetime(currentTimeStamp, deltaDay);
            DateTime startDatetime = GetDatetime(startTimeStamp, 0);

            TimeSpan tsDiff = currentDatetime - startDatetime;

            string hourStr = GetTwodigitFloatString(tsDiff.Hours);
            string minStr = GetTwodigitFloatString(tsDiff.Minutes);
            string secStr = GetTwodigitFloatString(tsDiff.Seconds);

            return hourStr + ":" + minStr + ":" + secStr;
        }

        /// <summary>
        /// Builds a time on the fixed date 1 January 1900, or 2 January when delta is 1, so only
        /// the clock parts matter when two results are subtracted.
        /// </summary>
        private static DateTime GetDatetime(string timeStamp, int delta = 0)
        {
            string[] currentTimeStampArray = timeStamp.Split(':');
            int day = 1 + delta;
            return new DateTime(1900, 1, day, Convert.ToInt32(currentTimeStampArray[0]), Convert.ToInt32(currentTimeStampArray[1]), Convert.ToInt32(currentTimeStampArray[2]));
        }

        /// <summary>
        /// T must be an enum type, because Enum.GetNames throws ArgumentException for any other
        /// type.
        /// </summary>
        public static string[] GetLiterals<T>()
        {
            return Enum.GetNames(typeof(T));
        }

        /// <summary>
        /// Reads the product version of the assembly that calls this getter, not this library's.
        /// The value is parsed through Version, so it must be a plain numeric version or the
        /// constructor throws.
        /// </summary>
        public static string ProductVersion
        {
            get
            {
                return new Version(FileVersionInfo.GetVersionInfo(Assembly.GetCallingAssembly().Location).ProductVersion).ToString();
            }
        }

        /// <summary>
        /// Maps BrowserVer to a fixed emulation value, with 11 and above sharing one value and
        /// anything below 8 falling to the last branch, then stores it under the current user's key
        /// for this process's executable name.
        /// </summary>
        public static void SetWebbrowserVersion(int BrowserVer)
        {
            int val;

            if (BrowserVer >= 11)
                val = 11001;
            else if (BrowserVer == 10)
                val = 10001;
            else if (BrowserVer == 9)
                val = 9999;
            else if (BrowserVer == 8)
                val = 8888;
            else
                val = 7000;

            // Each value is written only when none exists yet, so a setting already present for
            // this executable is never overwritten. The key is created if it is missing.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION", RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
                if (key.GetValue(Process.GetCurrentProcess().ProcessName + ".exe") == null)
                    key.SetValue(Process.GetCurrentProcess().ProcessName + ".exe", val, RegistryValueKind.DWord);
            }

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_NINPUT_LEGACYMODE", RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
                if (key.GetValue(Process.GetCurrentProcess().ProcessName + ".exe") == null)
                    key.SetValue(Process.GetCurrentProcess().ProcessName + ".exe", 0, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// Only the first pipe splits the text, and any space after it is kept in the result; text
        /// with no pipe comes back unchanged.
        /// </summary>
        public static string GetRidOfPipelineInAnnouncement(string destination)
        {
            int pipeIdx = destination.IndexOf("|");
            if (pipeIdx > -1)
            {
                // "Naar| Hag Centraal" * values between starting index ( counting from zero) and number of
                // characters after that index is returned. pass single parameter
                return destination.Substring(pipeIdx + 1);
            }
            return destination;
        }

        public static DateTime GetCurrentUKTime()
        {
            // "GMT Standard Time" is a Windows time-zone id, and FindSystemTimeZoneById throws
            // TimeZoneNotFoundException where it is absent. The conversion applies UK daylight
            // saving when it is in effect.
            TimeZoneInfo ukTimeZone = TimeZoneInfo.FindSystemTimeZoneById("GMT Standard Time");
            DateTime dateTimeUK = TimeZoneInfo.ConvertTime(DateTime.Now, TimeZoneInfo.Local, ukTimeZone);
            return dateTimeUK;
        }
        /// <summary>
        /// Turns colon-less clock strings into "HH:mm", so "930" is padded to "0930" and becomes
        /// "09:30", and "1630" becomes "16:30". Null and strings that already hold a colon come
        /// back unchanged.
        /// </summary>
        public static string GetFormattedTime(string time)
        {
            if (time != null && !time.Contains(":"))
            {
                if (time.Length < 4)
                {
                    //if value that we are getting is without ':' but length is 3 then we need to add 0 to beginne
                    while (time.Length < 4)
                    {
                        time = '0' + time;
                    }
                }

                time = time.Insert(2, ":");
            }
            return time;
        }

        /// <summary>
        /// Rounds to the nearest minute rather than always up. Sub-second parts are dropped first,
        /// then 10:15:29 goes back to 10:15:00 and 10:15:30 goes forward to 10:16:00. The result's
        /// Kind is Unspecified.
        /// </summary>
        public static DateTime RoundUpTimeToNearestMinute(DateTime dateTime)
        {
            // Beginning time precise to second
            DateTime roundedTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second);

            // How many seconds to adjust
            int s = dateTime.Second;

            // e.g. what's really needed is 60-s or -s
            int seconds = s < 30 ? 0 - s : 60 - s;

            roundedTime = roundedTime.AddSeconds(seconds);
            return roundedTime;
        }

        /// <summary>
        /// Gives today's date with the parsed hours and minutes and zero seconds, so "16:30"
        /// becomes today at 16:30:00. An empty string or non-integer parts return the current time,
        /// and out-of-range values such as "25:00" make the constructor throw.
        /// </summary>
        public static DateTime GetDateTimeFromTime(string time)
        {
            //time is in format "16:30"
            DateTime result = DateTime.Now;

            if (String.IsNullOrEmpty(time))
            {
                return result;
            }

            string[] timeArray = time.Split(':');
            int hours = 0;
            int minutes = 0;
            if (int.TryParse(timeArray[0], out hours) && int.TryParse(timeArray[1], out minutes))
            {
                result = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hours, minutes, 0);
            }

            return result;
        }

        /// <summary>
        /// Input passes through GetFormattedTime first, so "805" becomes "08:05" and then "8:O5".
        /// "0000" becomes "12:" followed by localizedHeleUurTekst, because minutes "00" turn into
        /// "O0" before the whole-hour check.
        /// </summary>
        public static string GetSpeakableTime(string time, string localizedHeleUurTekst)
        {
            string formattedTime = GetFormattedTime(time);
            string[] split = formattedTime.Split(':');
            string hours = split[0];
            string minutes = split[1];

            //get rid of 0s
            //14:04 -> 14:04
            //08:04 -> 8:04
            if (hours.StartsWith("0"))
            {
                hours = hours.Substring(1, 1);

                // 00:04 -> 12:04
                if (hours == "0")
                {
                    hours = "12";
                }
            }
            //speak leading 0 of minutes as "O"
            //8:04 -> 8:O4
            //15:14 -> 15:14
            if (minutes.StartsWith("0"))
            {
                minutes = "O" + minutes.Substring(1, 1);
            }

            //8:00 -> 8:<whole hour text>, needs speaking o'clock
            if (minutes == "00" || minutes == "O0")
            {
                minutes = localizedHeleUurTekst;// "Gehele uur"
            }
            string speakableTime = hours + ":" + minutes;
            return speakableTime;
        }

        /// <summary>
        /// Math.Round rounds midpoints to the even whole number by default, so 2.5 gives 2 and 3.5
        /// gives 4.
        /// </summary>
        public static float GetRoundedSpeed(float speed)           //55,67
        {
            return (float)Math.Round(speed, 0);                   //56
        }

        /// <summary>
        /// Truncates toward zero instead of rounding, so 3.149 gives "3.14" and -1.239 gives
        /// "-1.23"; the decimal separator follows the current culture.
        /// </summary>
        public static string GetRoundedTwoDigitsDouble(double number)
        {
            number = Math.Truncate(number * 100) / 100;
            return string.Format("{0:0.00}", number);
        }

        /// <summary>
        /// The bound is inclusive, so a difference exactly equal to precision still counts as
        /// equal.
        /// </summary>
        public static bool AlmostEquals(double double1, double double2, double precision)
        {
            return (Math.Abs(double1 - double2) <= precision);
        }

        /// <summary>
        /// Returns the MD5 digest of the UTF-8 bytes as 32 lowercase hex characters, so the same
        /// viewId always yields the same name.
        /// </summary>
        public static string GetUniqueName(string viewId)
        {
            var md5Provider = MD5.Create();
            var bytes = Encoding.UTF8.GetBytes(viewId);
            var hash = md5Provider.ComputeHash(bytes);
            return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
        }
    }
}
