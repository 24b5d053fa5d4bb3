/*
 * Persists LocationType rows in the VMVault.db3 SQLite file under Documents. Each method takes
 * DataHolder's shared DatabaseLock and opens and disposes its own connection. GetAll returns the
 * types sorted by LocationTypeName, Get fetches one by LocationTypeID, and Save picks Insert or
 * Update by checking Get first. Initialize has to create the table before any of these succeed.
 * Query and write errors are logged to the console, while Delete drops them silently.
 */
using System;
using System.Collections.Generic;

using System.IO;

using Com.WelveLor;

namespace com.welvelor.data
{
    public class OrmLocationType
    {
        /// <summary>
        /// Table-creation errors are not caught and reach the caller.
        /// </summary>
        public static void Initialize()
        {
            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    conn.CreateTable<LocationType>();
                }
            }
        }

        /// <summary>
        /// Returns the first row with the ID, or null when no row matches or the query throws.
        /// </summary>
        public static LocationType Get(int LocationTypeID)
        {
            LocationType locationType = null;

            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    try
                    {
                        List<LocationType> LocationTypes = conn.Query<LocationType>("SELECT * FROM LocationType WHERE LocationTypeID = ?", LocationTypeID);

                        if (LocationTypes.Count > 0)
                        {
                            locationType = LocationTypes[0];
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                    }
                }
            }

            return locationType;
        }

        /// <summary>
        /// Returns null if the query fails and an empty list when the table has no rows, so null
        /// signals an error rather than an absence of data.
        /// </summary>
        public static List<LocationType> GetAll()
        {
            List<LocationType> locationTypes = null;

            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    try
                    {
                        // Rows come back sorted by LocationTypeName in ascending order. Rows with
                        // equal names have no defined order among themselves.
                        List<LocationType> results = conn.Query<LocationType>("SELECT * FROM LocationType ORDER BY LocationTypeName");

                        locationTypes = results;
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                    }
                }
            }

            return locationTypes;
        }

        /// <summary>
        /// Inserts when no row has this LocationTypeID or the lookup fails; otherwise it updates
        /// the row with that key.
        /// </summary>
        public static void Save(LocationType location)
        {
            LocationType exists = OrmLocationType.Get(location.LocationTypeID);

            if (exists == null)
            {
                Insert(location);
            }
            else
            {
                Update(location);
            }
        }

        private static void Insert(LocationType location)
        {
            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    try
                    {
                        conn.Insert(location);
                        conn.Commit();
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                    }
                }
            }
        }

        private static void Update(LocationType location)
        {
            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    try
                    {
                        conn.Update(location);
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
        /// Deletes by ID and discards any exception without logging it. Deleting an ID that has no
        /// row changes nothing.
        /// </summary>
        public static void Delete(int LocationTypeID)
        {
            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    try
                    {
                        conn.Query<Alert>("DELETE FROM LocationType WHERE LocationTypeID = ?", LocationTypeID);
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
