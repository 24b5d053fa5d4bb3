/*
 * Reads and writes LocationTypePropertyValue rows in the shared VMVault.db3 SQLite file in
 * Documents. Each method takes DataHolder's DatabaseLock, opens its own connection and disposes it
 * before the lock is released, so database work from different threads runs one call at a time.
 * Save looks the row up by LocationTypePropertyValueID and then inserts or updates accordingly,
 * and Initialize must have created the table first. Every failure, including one in Delete, is
 * written to the console and then swallowed.
 */
using System;
using System.Collections.Generic;

using System.IO;

using Com.WelveLor;
using Newtonsoft.Json;

namespace com.welvelor.data
{
    public class OrmLocationTypePropertyValue
    {
        /// <summary>
        /// The table is created without a catch, so errors surface to the caller.
        /// </summary>
        public static void Initialize()
        {
            var Directory = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(Directory, true))
                {
                    conn.CreateTable<LocationTypePropertyValue>();
                }
            }
        }

        /// <summary>
        /// Returns the first row with the ID, or null when nothing matches or the query fails.
        /// </summary>
        public static LocationTypePropertyValue Get(int LocationTypePropertyValueID)
        {
            LocationTypePropertyValue locationTypePropertyValue = null;

            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    try
                    {
                        List<LocationTypePropertyValue> locationTypePropertyValues = conn.Query<LocationTypePropertyValue>("SELECT * FROM LocationTypePropertyValue WHERE LocationTypePropertyValueID = ?", LocationTypePropertyValueID);

                        if (locationTypePropertyValues.Count > 0)
                        {
                            locationTypePropertyValue = locationTypePropertyValues[0];
                            // The early return still runs the using disposal and releases the
                            // lock.
                            return locationTypePropertyValue;
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                    }
                }
            }

            return locationTypePropertyValue;
        }

        /// <summary>
        /// Insert runs when Get yields null, which is also the case when the lookup query fails.
        /// Otherwise Update replaces the stored row.
        /// </summary>
        public static void Save(LocationTypePropertyValue location)
        {
            LocationTypePropertyValue exists = OrmLocationTypePropertyValue.Get(location.LocationTypePropertyValueID);

            if (exists == null)
            {
                Insert(location);
            }
            else
            {
                Update(location);
            }
        }

        private static void Insert(LocationTypePropertyValue location)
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

        private static void Update(LocationTypePropertyValue location)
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
        /// Deletes by ID. A missing ID changes nothing, and errors are logged but not rethrown.
        /// </summary>
        public static void Delete(int LocationTypePropertyValueID)
        {
            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    try
                    {
                        conn.Query<Alert>("DELETE FROM LocationTypePropertyValue WHERE LocationTypePropertyValueID = ?", LocationTypePropertyValueID);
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
