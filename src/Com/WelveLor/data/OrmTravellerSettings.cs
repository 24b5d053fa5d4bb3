/*
 * Stores a single TravellerSettings row in VMVault.db3, opening a connection for each call under
 * the shared DataHolder lock. Get reads whatever row comes first, and Save inserts when the table
 * is empty and updates otherwise. Clear drops the whole table, after which Initialize must run
 * again before the table can be read or written.
 */
using System.IO;
using SQLite;
using System;
using Com.WelveLor;

namespace com.welvelor.data
{
    public class OrmTravellerSettings
    {
        public static void Initialize()
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");
            lock (DataHolder.getInstance().DatabaseLock)
            {
                using (var database = new SQLiteConnection(path))
                {
                    database.CreateTable<TravellerSettings>();
                }
            }
        }

        public static TravellerSettings Get()
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");
            lock (DataHolder.getInstance().DatabaseLock)
            {
                using (var database = new SQLiteConnection(path))
                {
                    try
                    {
                        // With no WHERE or ORDER BY, the row SQLite returns first wins when there
                        // are several; returning from inside the using and lock still closes the
                        // connection and releases the lock.
                        var settings = database.Query<TravellerSettings>("SELECT * FROM TravellerSettings");
                        if (settings.Count > 0)
                            return settings[0];
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }

            return null;
        }

        public static void Save(TravellerSettings travellerSettings)
        {
            var result = Get();
            // Update matches on TravellerGUID, so if the stored row has a different GUID, that row
            // is left as it was and nothing new is added.
            if (result == null)
                Insert(travellerSettings);
            else
                Update(travellerSettings);
        }

        private static void Insert(TravellerSettings travellerSettings)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");
            lock (DataHolder.getInstance().DatabaseLock)
            {
                using (var database = new SQLiteConnection(path))
                {
                    try
                    {
                        // A TravellerGUID that is already stored is rejected by the primary key
                        // and only logged.
                        database.Insert(travellerSettings);
                        database.Commit();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }

        }

        private static void Update(TravellerSettings travellerSettings)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");
            lock (DataHolder.getInstance().DatabaseLock)
            {
                using (var database = new SQLiteConnection(path))
                {
                    try
                    {
                        database.Update(travellerSettings);
                        database.Commit();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }
        }
        public static void Clear()
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");
            lock (DataHolder.getInstance().DatabaseLock)
            {
                using (var database = new SQLiteConnection(path))
                {
                    // DropTable removes the table with its rows; a later Get then fails, is logged
                    // and returns null, and Save's Insert fails the same way until Initialize
                    // recreates the table.
                    database.DropTable<TravellerSettings>();
                }
            }
        }
    }
}
