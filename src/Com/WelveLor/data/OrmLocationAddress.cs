/*
 * Manages LocationAddress rows in VMVault.db3, the SQLite file in the Documents folder used by the
 * other Orm classes. Each call holds DataHolder's DatabaseLock around its own connection. Rows are
 * found either by their own LocationAddressID or, in GetByLocation and DeleteByLocation, by the
 * LocationID that ties several addresses to one Location. Save routes to Insert or Update
 * depending on whether Get finds the ID. Most failures are written to the console, but the delete
 * methods swallow them silently.
 */
using System;
using System.Collections.Generic;

using System.IO;

using Com.WelveLor;

namespace com.welvelor.data
{
    public class OrmLocationAddress
    {
        /// <summary>
        /// Creates the LocationAddress table. Exceptions propagate, since there is no catch.
        /// </summary>
        public static void Initialize()
        {
            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    conn.CreateTable<LocationAddress>();
                }
            }
        }

        /// <summary>
        /// Returns the first address with this ID, or null if there is none or the query fails.
        /// </summary>
        public static LocationAddress Get(int LocationAddressID)
        {
            LocationAddress location = null;

            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    try
                    {
                        List<LocationAddress> locations = conn.Query<LocationAddress>("SELECT * FROM LocationAddress WHERE LocationAddressID = ?", LocationAddressID);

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
        /// Returns all addresses for one Location, or an empty list if it has none. It returns null
        /// only when the query throws.
        /// </summary>
        public static List<LocationAddress> GetByLocation(int LocationID)
        {
            List<LocationAddress> locations = null;

            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    try
                    {
                        locations = conn.Query<LocationAddress>("SELECT * FROM LocationAddress WHERE LocationID = ?", LocationID);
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
        /// A missing row, or a lookup that fails and returns null, sends the object to Insert.
        /// Otherwise Update writes it over the stored row with the same key.
        /// </summary>
        public static void Save(LocationAddress location)
        {
            LocationAddress exists = OrmLocationAddress.Get(location.LocationAddressID);

            if (exists == null)
            {
                Insert(location);
            }
            else
            {
                Update(location);
            }
        }

        private static void Insert(LocationAddress location)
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

        private static void Update(LocationAddress location)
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
        /// Deletes a single address by its ID. Errors are discarded without a message.
        /// </summary>
        public static void Delete(int LocationAddressID)
        {
            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    try
                    {
                        conn.Query<Alert>("DELETE FROM LocationAddress WHERE LocationAddressID = ?", LocationAddressID);
                        conn.Commit();
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Removes every address whose LocationID matches the given Location's. The LocationID is
        /// read inside the try, so a null location raises an exception that is swallowed like any
        /// other, and nothing is deleted.
        /// </summary>
        public static void DeleteByLocation(Location location)
        {
            string dbPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();

            lock (dataHolder.DatabaseLock)
            {
                using (var conn = new SQLite.SQLiteConnection(dbPath, true))
                {
                    try
                    {
                        conn.Query<Alert>("DELETE FROM LocationAddress WHERE LocationID = ?", location.LocationID);
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
        }
    }   
}
