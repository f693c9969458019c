using System;

namespace LorbeNix
{
    /// <summary>
    /// Time texts for timers and logs.
    /// </summary>
    public static class DTime
    {
        /// <summary>
        /// A countdown in its two largest units: "1h 05m", "4m 09s", "30s". The envelope views
        /// keep their time left as a float: fractions of a second are dropped.
        /// </summary>
        public static string SecondsToWaitTimeText(float timeLeft)
        {
            int seconds = Math.Max(0, (int)timeLeft);
            int hours = seconds / 3600;
            int minutes = (seconds % 3600) / 60;
            int secs = seconds % 60;
            if (hours > 0)
            {
                return hours + "h " + minutes.ToString("00") + "m";
            }
            if (minutes > 0)
            {
                return minutes + "m " + secs.ToString("00") + "s";
            }
            return secs + "s";
        }

        /// <summary>
        /// A longer countdown with days: "2d 03h 15m", or "03h 15m" under a day.
        /// </summary>
        public static string SecondsToTimeTextDays(int seconds)
        {
            seconds = Math.Max(0, seconds);
            int days = seconds / 86400;
            int hours = (seconds % 86400) / 3600;
            int minutes = (seconds % 3600) / 60;
            string text = hours.ToString("00") + "h " + minutes.ToString("00") + "m";
            return days > 0 ? days + "d " + text : text;
        }

        /// <summary>
        /// A Unix time (seconds since 1970, UTC) as "yyyy-MM-dd HH:mm:ss" UTC.
        /// </summary>
        public static string UnixSecondsToTimeText(int unixSeconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(unixSeconds).UtcDateTime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
