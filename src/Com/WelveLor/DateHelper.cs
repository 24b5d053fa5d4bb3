using System;

namespace com.welvelor
{
    /// <summary>
    /// Short date labels for the home list and the alerts list.
    /// </summary>
    public class DateHelper
    {
        /// <summary>
        /// "Today 14:30", "Tomorrow 09:00" or "Fri 12 Mar 2027 14:30", in the local time of the
        /// event. Today is counted at the event's place: the event's own offset from UTC is added to
        /// the current UTC time.
        /// </summary>
        public static string DayProcessor(DateTime utc, DateTime local)
        {
            DateTime today = DateTime.UtcNow.Add(local - utc).Date;
            string time = local.ToString("HH:mm");
            if (local.Date == today)
            {
                return "Today " + time;
            }
            if (local.Date == today.AddDays(1))
            {
                return "Tomorrow " + time;
            }
            return local.ToString("ddd d MMM yyyy") + " " + time;
        }

        /// <summary>
        /// How many days ago, in UTC days, for example "Today", "1 day ago" or "3 days ago".
        /// </summary>
        public static string DateAsDays(DateTime date)
        {
            int days = (DateTime.UtcNow.Date - date.Date).Days;
            if (days == 0)
            {
                return "Today";
            }
            return days + (days == 1 ? " day ago" : " days ago");
        }
    }
}
