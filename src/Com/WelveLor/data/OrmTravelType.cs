/*
 * Persists TravelType rows in the VMVault.db3 SQLite file under Documents, taking DataHolder's
 * shared DatabaseLock and a fresh connection for each call. GetAll returns the types keyed by
 * TravelTypeID, while the two Get overloads fetch one type either by ID or by exact
 * TravelTypeName. Save chooses Insert or Update after an ID lookup, and Initialize must create the
 * table before any of these work. Errors are logged to the console and swallowed, leaving callers
 * with null, empty or partly filled results.
 */
using System;
using System.Collections.Generic;

using System.IO;

using Com.WelveLor;

namespace com.welvelor.data
{
    public class OrmTravelType
    {
        /// <summary>
        /// Creates the TravelType table. Errors are not caught here.
        /// </summary>
        public static void Initialize()
        {
            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    conn.CreateTable<TravelType>();
                }
            }
        }

        /// <summary>
        /// Builds a dictionary from ID to type. On a query error it comes back empty rather than
        /// null.
        /// </summary>
        public static Dictionary<int, TravelType> GetAll()
        {
            Dictionary<int, TravelType> travelTypes = new Dictionary<int, TravelType>();

            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    try
                    {
                        List<TravelType> results = conn.Query<TravelType>("SELECT * FROM TravelType ORDER BY TravelTypeName");

                        // Rows arrive sorted by name, but a Dictionary does not promise to
                        // enumerate in insertion order.
                        foreach (TravelType travelType in results)
                        {
                            // Add throws on a repeated TravelTypeID. The catch below logs it, and
                            // GetAll returns only the entries added before the repeat. For
                            // example, IDs arriving as 2, 5, 2 in name order yield a dictionary
                            // holding 2 and 5.
                            travelTypes.Add(travelType.TravelTypeID, travelType);
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                    }
                }
            }

            return travelTypes;
        }

        /// <summary>
        /// Returns the first row with the ID, or null when none exists or the query fails.
        /// </summary>
        public static TravelType Get(int TravelTypeID)
        {
            TravelType travelType = null;

            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    try
                    {
                        List<TravelType> travelTypes = conn.Query<TravelType>("SELECT * FROM TravelType WHERE TravelTypeID = ?", TravelTypeID);

                        if (travelTypes.Count > 0)
                        {
                            travelType = travelTypes[0];
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                    }
                }
            }

            return travelType;
        }

        /// <summary>
        /// Matches the name exactly, and under SQLite's default comparison Air and air are
        /// different names. If several rows share the name, whichever row SQLite returns first is
        /// used.
        /// </summary>
        public static TravelType Get(string TravelTypeName)
        {
            TravelType travelType = null;

            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    try
                    {
                        List<TravelType> travelTypes = conn.Query<TravelType>("SELECT * FROM TravelType WHERE TravelTypeName = ?", TravelTypeName);

                        if (travelTypes.Count > 0)
                        {
                            travelType = travelTypes[0];
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                    }
                }
            }

            return travelType;
        }

        /// <summary>
        /// An ID that Get does not find, or a failed lookup, leads to Insert; otherwise the row is
        /// updated.
        /// </summary>
        public static void Save(TravelType travelType)
        {
            TravelType exists = OrmTravelType.Get(travelType.TravelTypeID);

            if (exists == null)
            {
                Insert(travelType);
            }
            else
            {
                Update(travelType);
            }
        }

        /// <summary>
        /// Insert and Update log their failures to the console and give the caller no signal.
        /// </summary>
        private static void Insert(TravelType TravelType)
        {
            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    try
                    {
                        conn.Insert(TravelType);
                        conn.Commit();
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                    }
                }
            }
        }

        private static void Update(TravelType TravelType)
        {
            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    try
                    {
                        conn.Update(TravelType);
                        conn.Commit();
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                    }
                }
            }
        }
    }
}
