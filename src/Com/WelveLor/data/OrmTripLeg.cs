/*
 * Stores and queries TripLeg rows in the SQLite file VMVault.db3 through sqlite-net, using only
 * static methods. Each method builds the database path, takes the DatabaseLock of
 * DataHolder.getInstance(), and opens a new connection that is disposed when the method ends.
 * Reads mostly catch exceptions, print the message to the console, and return an empty list or
 * null. Save calls Get to decide between the private Insert and Update. Initialize creates the
 * table and so has to run before the other methods can find it.
 */
using System;
using SQLite;
using System.IO;
using System.Collections.Generic;
using Com.WelveLor;

namespace com.welvelor.data
{
    public class OrmTripLeg
    {
        #region get

        /// <summary>
        /// CreateTable&lt;TripLeg&gt; creates the table when it is absent. There is no try/catch
        /// here, so a failure reaches the caller.
        /// </summary>
        public static void Initialize()
        {
            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();
            // Any other method that holds this same lock object waits until this connection block
            // finishes.
            lock (dataHolder.DatabaseLock)
            {
                using (SQLiteConnection conn = new SQLiteConnection(FilePath))
                {
                    conn.CreateTable<TripLeg>();
                }
            }
        }

        /// <summary>
        /// Returns the rows in the order SQLite yields them, since there is no ORDER BY. If the
        /// query throws, the caller gets the initial empty list.
        /// </summary>
        public static List<TripLeg> GetAll(string TripGUID)
        {
            List<TripLeg> retVal = new List<TripLeg>();

            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (SQLiteConnection conn = new SQLiteConnection(FilePath))
                {
                    try
                    {
                        retVal = conn.Query<TripLeg>("SELECT * FROM TripLeg WHERE TripGUID = ?", TripGUID);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// The window is twelve hours wide around now. A leg qualifies if it departs no later than
        /// now plus six hours and arrives no earlier than now minus six hours, and its
        /// ConfirmedStatus is "Unconfirmed" or "N/A". For example, at 12:00 UTC a leg departing at
        /// 17:00 is in, but a leg that arrived at 05:00 is out.
        /// </summary>
        public static List<TripLeg> GetPendingDeparture()
        {
            List<TripLeg> retVal = new List<TripLeg>();

            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (SQLiteConnection conn = new SQLiteConnection(FilePath))
                {
                    try
                    {
                        retVal = conn.Query<TripLeg>("SELECT * FROM TripLeg WHERE DepartureDateUTC <= ? AND ArrivalDateUTC >= ? AND (ConfirmedStatus = ? OR ConfirmedStatus = ?)", DateTime.UtcNow.AddHours(6), DateTime.UtcNow.AddHours(-6), "Unconfirmed", "N/A");
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Filters only on the TripLegStatus text "Pending Arrival" and applies no time condition.
        /// </summary>
        public static List<TripLeg> GetPendingArrival()
        {
            List<TripLeg> retVal = new List<TripLeg>();

            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (SQLiteConnection conn = new SQLiteConnection(FilePath))
                {
                    try
                    {
                        retVal = conn.Query<TripLeg>("SELECT * FROM TripLeg WHERE TripLegStatus = ?", "Pending Arrival");
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Selects rows whose SyncStatus is "Pending", whatever their dates.
        /// </summary>
        public static List<TripLeg> GetPending()
        {
            List<TripLeg> retVal = new List<TripLeg>();

            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (SQLiteConnection conn = new SQLiteConnection(FilePath))
                {
                    try
                    {
                        retVal = conn.Query<TripLeg>("SELECT * FROM TripLeg WHERE SyncStatus = ?", "Pending");
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// If several rows share the GUID, the first returned row wins. The method returns null
        /// both when no row matches and when the query throws.
        /// </summary>
        public static TripLeg Get(string TripLegGUID)
        {
            TripLeg retVal = null;

            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (SQLiteConnection conn = new SQLiteConnection(FilePath))
                {
                    try
                    {
                        var results = conn.Query<TripLeg>("SELECT * FROM TripLeg WHERE TripLegGUID = ?", TripLegGUID);

                        if (results.Count > 0)
                            retVal = results[0];
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// A leg that has departed but not yet arrived still matches through its arrival time, so
        /// an in-progress leg can come back ahead of later ones. Rows are ordered by
        /// DepartureDateUTC, earliest first.
        /// </summary>
        public static TripLeg GetNext()
        {
            TripLeg retVal = null;

            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (SQLiteConnection conn = new SQLiteConnection(FilePath))
                {
                    try
                    {
                        var results = conn.Query<TripLeg>("SELECT * FROM TripLeg WHERE DepartureDateUTC >= ? OR ArrivalDateUTC >= ? ORDER BY DepartureDateUTC LIMIT 1", DateTime.UtcNow, DateTime.UtcNow);

                        if (results.Count > 0)
                            retVal = results[0];
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Same time test as GetNext(), but it also drops legs whose local DepartureDate or
        /// ArrivalDate is NULL and returns up to count rows. Unlike GetAll, it returns null, not an
        /// empty list, when the query throws.
        /// </summary>
        public static List<TripLeg> GetNext(int count)
        {
            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            List<TripLeg> retVal = null;

            DataHolder dataHolder = DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (SQLiteConnection conn = new SQLiteConnection(FilePath))
                {
                    try
                    {
                        retVal = conn.Query<TripLeg>("SELECT * FROM TripLeg WHERE (DepartureDateUTC >= ? OR ArrivalDateUTC >= ?) AND (DepartureDate IS NOT NULL AND ArrivalDate IS NOT NULL) ORDER BY DepartureDateUTC LIMIT ?", DateTime.UtcNow, DateTime.UtcNow, count);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Keeps every leg that has not yet arrived, past departures included, and requires both
        /// local dates. It sorts by departure time, earliest first, and returns null on failure.
        /// </summary>
        public static List<TripLeg> GetOngoingAndFuture()
        {
            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            List<TripLeg> retVal = null;

            DataHolder dataHolder = DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (SQLiteConnection conn = new SQLiteConnection(FilePath))
                {
                    try
                    {
                        retVal = conn.Query<TripLeg>("SELECT * FROM TripLeg WHERE (ArrivalDateUTC >= ?) AND (DepartureDate IS NOT NULL AND ArrivalDate IS NOT NULL) ORDER BY DepartureDateUTC", DateTime.UtcNow);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// The comparison is strict, so a leg departing exactly at UtcNow is excluded.
        /// </summary>
        public static TripLeg GetNextDeparture()
        {
            TripLeg retVal = null;

            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (SQLiteConnection conn = new SQLiteConnection(FilePath))
                {
                    try
                    {
                        var results = conn.Query<TripLeg>("SELECT * FROM TripLeg WHERE DepartureDateUTC > ? ORDER BY DepartureDateUTC LIMIT 1", DateTime.UtcNow);

                        if (results.Count > 0)
                            retVal = results[0];
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Sorts by ArrivalDateUTC rather than by departure, so this can pick a different leg than
        /// GetNextDeparture.
        /// </summary>
        public static TripLeg GetNextArrival()
        {
            TripLeg retVal = null;

            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (SQLiteConnection conn = new SQLiteConnection(FilePath))
                {
                    try
                    {
                        var results = conn.Query<TripLeg>("SELECT * FROM TripLeg WHERE ArrivalDateUTC > ? ORDER BY ArrivalDateUTC LIMIT 1", DateTime.UtcNow);

                        if (results.Count > 0)
                            retVal = results[0];
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
            }

            return retVal;
        }

        #endregion

        #region save

        /// <summary>
        /// Chooses insert or update by looking up the GUID. Because Get also returns null when its
        /// query throws, a failed lookup leads to an Insert attempt.
        /// </summary>
        public static void Save(TripLeg tripLeg)
        {
            TripLeg existing = Get(tripLeg.TripLegGUID);

            if (existing == null)
                Insert(tripLeg);
            else
                Update(tripLeg);
        }

        /// <summary>
        /// Errors are printed and swallowed, so the caller has no signal that the row was not
        /// written.
        /// </summary>
        private static void Insert(TripLeg tripLeg)
        {
            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (SQLiteConnection conn = new SQLiteConnection(FilePath))
                {
                    try
                    {
                        int result = conn.Insert(tripLeg);
                        conn.Commit();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// sqlite-net's Update matches the row by the type's mapped primary key and swallows errors
        /// the same way as Insert.
        /// </summary>
        private static void Update(TripLeg tripLeg)
        {
            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (SQLiteConnection conn = new SQLiteConnection(FilePath))
                {
                    try
                    {
                        int result = conn.Update(tripLeg);
                        conn.Commit();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a TripLeg that carries only this GUID, because sqlite-net deletes by the mapped
        /// primary key. There is no try/catch here, so exceptions reach the caller.
        /// </summary>
        public static void Delete(string TripLegGUID)
        {
            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (SQLiteConnection conn = new SQLiteConnection(FilePath))
                {
                    int result = conn.Delete(new TripLeg() { TripLegGUID = TripLegGUID });
                    conn.Commit();
                }
            }
        }

        #endregion
    }
}
