/*
 * Reads and writes FlightInfo rows in the VMVault.db3 SQLite file under the user's Documents
 * folder. Every method builds that same path, takes the shared DatabaseLock from the DataHolder
 * singleton, opens a fresh connection and disposes it before returning, so calls from different
 * threads run one at a time. Initialize must run before the other methods, and again after Clear
 * drops the table. Save chooses between the private Insert and Update by first looking the row up
 * with Get. Query and write errors are written to the console and not rethrown, so callers get
 * empty or null results instead of exceptions.
 */
using System;
using System.Collections.Generic;

using System.IO;

using Com.WelveLor;

namespace com.welvelor.data
{
    public class OrmFlightInfo
    {
        /// <summary>
        /// Creates the FlightInfo table from the mapped class. Unlike the query methods, it has no
        /// try/catch, so a failure here reaches the caller.
        /// </summary>
        public static void Initialize()
        {
            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    conn.CreateTable<FlightInfo>();
                }
            }
        }

        /// <summary>
        /// Drops the whole FlightInfo table, not just its rows. Until Initialize runs again, the
        /// queries below fail inside their catch blocks and return empty or null results.
        /// </summary>
        public static void Clear()
        {
            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    conn.DropTable<FlightInfo>();
                }
            }
        }

        public static List<FlightInfo> GetAll()
        {
            // Starts as an empty list, so a failed query returns an empty list rather than null.
            List<FlightInfo> FlightInfos = new List<FlightInfo>();

            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    try
                    {
                        FlightInfos = conn.Query<FlightInfo>("SELECT * FROM FlightInfo");
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                    }
                }
            }

            return FlightInfos;
        }


        /// <summary>
        /// Looks up one row by FlightInfoID. Returns null both when no row matches and when the
        /// query throws, so callers cannot tell the two cases apart.
        /// </summary>
        public static FlightInfo Get(int FlightInfoID)
        {
            FlightInfo flightInfo = null;

            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    try
                    {
                        List<FlightInfo> flightInfos = conn.Query<FlightInfo>("SELECT * FROM FlightInfo WHERE FlightInfoID = ?", FlightInfoID);

                        // If several rows share the ID, only the first row returned is used.
                        if (flightInfos.Count > 0)
                        {
                            flightInfo = flightInfos[0];
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                    }
                }
            }

            return flightInfo;
        }

        /// <summary>
        /// Returns every row whose date, flight number and airline code all equal the arguments.
        /// The DateTime is compared for exact equality, so the time part must match as well as the
        /// day.
        /// </summary>
        public static List<FlightInfo> Get(DateTime TravelDate, string FlightNumber, string AirlineCode)
        {
            List<FlightInfo> flightInfos = new List<FlightInfo>();

            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    try
                    {
                        flightInfos = conn.Query<FlightInfo>("SELECT * FROM FlightInfo WHERE TravelDate = ? AND FlightNumber = ? AND AirlineCode = ?", TravelDate, FlightNumber, AirlineCode);
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                    }
                }
            }

            return flightInfos;
        }

        /// <summary>
        /// Acts as an upsert keyed by ID. When Get finds no row, or its query fails and returns
        /// null, the object is inserted; otherwise the existing row is updated. The lookup and the
        /// write each take the lock separately, one after the other.
        /// </summary>
        public static void Save(FlightInfo flightInfo)
        {
            FlightInfo exists = OrmFlightInfo.Get(flightInfo.FlightInfoID);

            if (exists == null)
            {
                Insert(flightInfo);
            }
            else
            {
                Update(flightInfo);
            }
        }

        private static void Insert(FlightInfo FlightInfo)
        {
            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    try
                    {
                        // A failed insert is only logged, and the caller gets no signal.
                        conn.Insert(FlightInfo);
                        conn.Commit();
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                    }
                }
            }
        }

        private static void Update(FlightInfo FlightInfo)
        {
            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    try
                    {
                        conn.Update(FlightInfo);
                        conn.Commit();
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the row with the given ID. An ID with no row deletes nothing, and any exception
        /// is swallowed without even a console message.
        /// </summary>
        public static void Delete(int FlightInfoID)
        {
            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    try
                    {
                        conn.Query<Alert>("DELETE FROM FlightInfo WHERE FlightInfoID = ?", FlightInfoID);
                        conn.Commit();
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
        }
    }
}
