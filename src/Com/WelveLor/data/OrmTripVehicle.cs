/*
 * Reads and writes TripVehicle rows, which carry pickup and drop-off times, in VMVault.db3 through
 * sqlite-net. Each method takes the DatabaseLock of DataHolder.getInstance() and opens a new
 * connection that is disposed when the method ends. The queries select by trip, by GUID, by time
 * relative to DateTime.UtcNow, or by a sync status of "Pending". Read failures are printed to the
 * console and yield an empty list or null. Save looks the GUID up first and then calls the private
 * Insert or Update.
 */
using System;
using SQLite;
using System.IO;
using System.Collections.Generic;
using Com.WelveLor;

namespace com.welvelor.data
{
    public class OrmTripVehicle
    {
        #region get

        /// <summary>
        /// Creates the TripVehicle table if it is missing; the other methods assume it exists.
        /// </summary>
        public static void Initialize()
        {
            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (SQLiteConnection conn = new SQLiteConnection(FilePath))
                {
                    conn.CreateTable<TripVehicle>();
                }
            }
        }

        /// <summary>
        /// Returns the trip's vehicles unsorted, or an empty list on error.
        /// </summary>
        public static List<TripVehicle> GetAll(string TripGUID)
        {
            List<TripVehicle> retVal = new List<TripVehicle>();

            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (SQLiteConnection conn = new SQLiteConnection(FilePath))
                {
                    try
                    {
                        retVal = conn.Query<TripVehicle>("SELECT * FROM TripVehicle WHERE TripGUID = ?", TripGUID);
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
        /// Gives the first row with that GUID, or null when none matches or the query fails.
        /// </summary>
        public static TripVehicle Get(string TripVehicleGUID)
        {
            TripVehicle retVal = null;

            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (SQLiteConnection conn = new SQLiteConnection(FilePath))
                {
                    try
                    {
                        var results = conn.Query<TripVehicle>("SELECT * FROM TripVehicle WHERE TripVehicleGUID = ?", TripVehicleGUID);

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
        /// Any vehicle not yet picked up or not yet dropped off qualifies; the soonest pickup comes
        /// first.
        /// </summary>
        public static TripVehicle GetNext()
        {
            TripVehicle retVal = null;

            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (SQLiteConnection conn = new SQLiteConnection(FilePath))
                {
                    try
                    {
                        // A rental already picked up but not yet returned matches through
                        // DropOffDateUTC. Ordering by PickupDateUTC then puts it ahead of future
                        // pickups.
                        var results = conn.Query<TripVehicle>("SELECT * FROM TripVehicle WHERE PickupDateUTC >= ? OR DropOffDateUTC >= ? ORDER BY PickupDateUTC LIMIT 1", DateTime.UtcNow, DateTime.UtcNow);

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
        /// Keeps rentals whose drop-off is now or later and sorts them newest pickup first, which
        /// is the reverse of OrmTripLeg's ordering. It returns null on failure.
        /// </summary>
        public static List<TripVehicle> GetOngoingAndFuture()
        {
            List<TripVehicle> retVal = null;

            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (SQLiteConnection conn = new SQLiteConnection(FilePath))
                {
                    try
                    {
                        retVal = conn.Query<TripVehicle>("SELECT * FROM TripVehicle WHERE DropOffDateUTC >= ? ORDER BY PickupDateUTC DESC", DateTime.UtcNow);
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
        /// Filters only on SyncStatus "Pending", whatever the dates.
        /// </summary>
        public static List<TripVehicle> GetPending()
        {
            List<TripVehicle> retVal = new List<TripVehicle>();

            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (SQLiteConnection conn = new SQLiteConnection(FilePath))
                {
                    try
                    {
                        retVal = conn.Query<TripVehicle>("SELECT * FROM TripVehicle WHERE SyncStatus = ?", "Pending");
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
        /// The GUID lookup decides the path. A lookup that throws also returns null and so leads to
        /// Insert.
        /// </summary>
        public static void Save(TripVehicle tripVehicle)
        {
            TripVehicle existing = Get(tripVehicle.TripVehicleGUID);

            if (existing == null)
                Insert(tripVehicle);
            else
                Update(tripVehicle);
        }

        /// <summary>
        /// Adds the row. Failures are printed and swallowed.
        /// </summary>
        private static void Insert(TripVehicle tripVehicle)
        {
            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (SQLiteConnection conn = new SQLiteConnection(FilePath))
                {
                    try
                    {
                        int result = conn.Insert(tripVehicle);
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
        /// sqlite-net updates the row matched by the mapped primary key. Failures are printed and
        /// swallowed.
        /// </summary>
        private static void Update(TripVehicle tripVehicle)
        {
            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (SQLiteConnection conn = new SQLiteConnection(FilePath))
                {
                    try
                    {
                        int result = conn.Update(tripVehicle);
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
        /// Builds an object holding only the GUID for sqlite-net's delete-by-key. There is no
        /// try/catch, so exceptions reach the caller.
        /// </summary>
        public static void Delete(string TripVehicleGUID)
        {
            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (SQLiteConnection conn = new SQLiteConnection(FilePath))
                {
                    int result = conn.Delete(new TripVehicle() { TripVehicleGUID = TripVehicleGUID });
                    conn.Commit();
                }
            }
        }

        #endregion
    }
}
