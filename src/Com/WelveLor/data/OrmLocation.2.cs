/*
 * Stores and reads Location rows in the shared VMVault.db3 file under the Documents folder. Each
 * method serialises access through DataHolder's DatabaseLock and uses a short-lived connection.
 * Initialize creates the table and must come before the other calls. GetPending selects the rows
 * whose SyncStatus column holds the string Pending. Save decides between inserting and updating by
 * calling Get first, and errors in queries and writes are logged to the console and swallowed.
 */
using System;
using System.Collections.Generic;

using System.IO;

using Com.WelveLor;

namespace com.welvelor.data
{
    public class OrmLocation
    {
        /// <summary>
        /// There is no try/catch here, so a table-creation error propagates to the caller.
        /// </summary>
        public static void Initialize()
        {
            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    conn.CreateTable<Location>();
                }
            }
        }

        /// <summary>
        /// Returns the first row with this LocationID, or null when none exists or the query
        /// throws.
        /// </summary>
        public static Location Get(int LocationID)
        {
            Location location = null;

            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    try
                    {
                        List<Location> locations = conn.Query<Location>("SELECT * FROM Location WHERE LocationID = ?", LocationID);

                        if (locations.Count > 0)
                        {
                            location = locations[0];
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                    }
                }
            }

            return location;
        }

        /// <summary>
        /// Starts at null. A query failure returns null, while a successful query with no Pending
        /// rows returns an empty list, so callers must check for both.
        /// </summary>
        public static List<Location> GetPending()
        {
            List<Location> locations = null;

            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    try
                    {
                        // The match is an exact text comparison, which SQLite's default collation
                        // makes case-sensitive. A row holding pending in lower case would not be
                        // selected.
                        List<Location> results = conn.Query<Location>("SELECT * FROM Location WHERE SyncStatus = ?", "Pending");

                        locations = results;
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                    }
                }
            }

            return locations;
        }

        /// <summary>
        /// Inserts when Get returns null, which also happens if the lookup query fails, and updates
        /// otherwise.
        /// </summary>
        public static void Save(Location location)
        {
            Location exists = OrmLocation.Get(location.LocationID);

            if (exists == null)
            {
                Insert(location);
            }
            else
            {
                Update(location);
            }
        }

        private static void Insert(Location location)
        {
            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    try
                    {
                        // Insert failures are logged to the console and not rethrown.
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

        private static void Update(Location location)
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
        /// Deletes by LocationID and swallows any exception without logging it. Address rows for
        /// the location are not touched here; OrmLocationAddress.DeleteByLocation is what removes
        /// those.
        /// </summary>
        public static void Delete(int LocationID)
        {
            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    try
                    {
                        conn.Query<Alert>("DELETE FROM Location WHERE LocationID = ?", LocationID);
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
