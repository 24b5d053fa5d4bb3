using System;
using System.Collections.Generic;
using NodaTime;
using NodaTime.TimeZones;
using NodaTime.TimeZones.Cldr;

namespace com.welvelor
{
    /// <summary>
    /// Converts between UTC and the wall-clock time of a place. Location.TimeZone holds a Windows
    /// zone id, such as "W. Europe Standard Time", which NodaTime's Windows mapping turns into a
    /// tz database zone, so daylight-saving rules are applied.
    /// </summary>
    public class TimeZoneProcessor
    {
        /// <summary>
        /// A local time that falls in the hour skipped by a spring-forward change is moved forward;
        /// one that occurs twice in autumn takes the earlier instant. An unknown zone id throws.
        /// </summary>
        public static DateTime LocalWindowsToUTC(DateTime localDateTime, string windowsTimeZone)
        {
            return LocalDateTime.FromDateTime(localDateTime).InZoneLeniently(Zone(windowsTimeZone)).ToDateTimeUtc();
        }

        /// <summary>
        /// The given value is read as UTC whatever its Kind; the result has Kind Unspecified.
        /// </summary>
        public static DateTime UTCToLocalWindows(DateTime utcDateTime, string windowsTimeZone)
        {
            return Instant.FromDateTimeUtc(DateTime.SpecifyKind(utcDateTime, DateTimeKind.Utc)).InZone(Zone(windowsTimeZone)).ToDateTimeUnspecified();
        }

        /// <summary>
        /// Every Windows zone by its id, each with its primary mapping (territory "001").
        /// </summary>
        public static Dictionary<string, MapZone> WindowsTimeZones()
        {
            Dictionary<string, MapZone> zones = new Dictionary<string, MapZone>();
            foreach (MapZone mapZone in TzdbDateTimeZoneSource.Default.WindowsMapping.MapZones)
            {
                if (mapZone.Territory == MapZone.PrimaryTerritory)
                {
                    zones[mapZone.WindowsId] = mapZone;
                }
            }
            return zones;
        }

        private static DateTimeZone Zone(string windowsTimeZone)
        {
            return DateTimeZoneProviders.Tzdb[TzdbDateTimeZoneSource.Default.WindowsMapping.PrimaryMapping[windowsTimeZone]];
        }
    }
}
