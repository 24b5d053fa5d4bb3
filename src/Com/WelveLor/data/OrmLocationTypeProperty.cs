/*
 * Handles LocationTypeProperty rows in the VMVault.db3 SQLite database under the Documents folder.
 * Every method holds DataHolder's DatabaseLock around a connection it opens and disposes itself.
 * Initialize creates the table, Get reads one row by LocationTypePropertyID, and Save calls Get
 * and then the private Insert or Update. Errors from queries and writes are printed to the console
 * and not rethrown, and Delete discards them without printing anything.
 */
using System;
using System.Collections.Generic;

using System.IO;

using Com.WelveLor;
using Newtonsoft.Json;

namespace com.welvelor.data
{
    public class OrmLocationTypeProperty
    {
        /// <summary>
        /// Table-creation errors are not caught and propagate to the caller.
        /// </summary>
        public static void Initialize()
        {
            var Directory = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(Directory, true))
                {
                    conn.CreateTable<LocationTypeProperty>();
                }
            }
        }

        /// <summary>
        /// Returns the first row with the ID, or null when none matches or the query fails.
        /// </summary>
        public static LocationTypeProperty Get(int LocationTypePropertyID)
        {
            LocationTypeProperty locationTypePropertyValue = null;

            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    try
                    {
                        List<LocationTypeProperty> locationTypePropertyValues = conn.Query<LocationTypeProperty>("SELECT * FROM LocationTypeProperty WHERE LocationTypePropertyID = ?", LocationTypePropertyID);

                        if (locationTypePropertyValues.Count > 0)
                        {
                            locationTypePropertyValue = locationTypePropertyValues[0];
                            // Returning from inside the using and lock blocks still disposes the
                            // connection and releases the lock on the way out.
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
        /// A null from Get, whether because no row exists or because the query failed, leads to
        /// Insert. Otherwise the existing row is updated.
        /// </summary>
        public static void Save(LocationTypeProperty location)
        {
            LocationTypeProperty exists = OrmLocationTypeProperty.Get(location.LocationTypePropertyID);

            if (exists == null)
            {
                Insert(location);
            }
            else
            {
                Update(location);
            }
        }

        private static void Insert(LocationTypeProperty location)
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

        private static void Update(LocationTypeProperty location)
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
        /// Exceptions are swallowed without any console output, so a failed delete leaves no trace.
        /// </summary>
        public static void Delete(int LocationTypePropertyID)
        {
            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    try
                    {
                        conn.Query<Alert>("DELETE FROM LocationTypeProperty WHERE LocationTypePropertyID = ?", LocationTypePropertyID);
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
