/*
 * Keeps TripLegProperty rows, which are key/value entries attached to one leg by TripLegGUID, in
 * VMVault.db3 through sqlite-net. Every method locks the DatabaseLock of DataHolder.getInstance()
 * and opens and disposes its own connection. Reads print exceptions and fall back to an empty list
 * or null. Save treats TripLegGUID plus Key as the identity of a row: it looks that pair up and
 * then inserts, or updates under the stored TripLegPropertyID.
 */
using System;
using System.IO;
using System.Collections.Generic;
using SQLite;
using Com.WelveLor;

namespace com.welvelor.data
{
    public class OrmTripLegProperty
    {
        #region get

        /// <summary>
        /// Creates the TripLegProperty table when it is absent and must run before the reads and
        /// writes below.
        /// </summary>
        public static void Initialize()
        {
            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (SQLiteConnection conn = new SQLiteConnection(FilePath))
                {
                    conn.CreateTable<TripLegProperty>();
                }
            }
        }

        /// <summary>
        /// Every property row of one leg.
        /// </summary>
        public static List<TripLegProperty> GetAll(string TripLegGUID)
        {
            // Stays empty if the query throws.
            List<TripLegProperty> retVal = new List<TripLegProperty>();

            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (SQLiteConnection conn = new SQLiteConnection(FilePath))
                {
                    try
                    {
                        retVal = conn.Query<TripLegProperty>("SELECT * FROM TripLegProperty WHERE TripLegGUID = ?", TripLegGUID);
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
        /// Looks a row up by its numeric TripLegPropertyID and returns null when none matches or
        /// when the query fails.
        /// </summary>
        public static TripLegProperty Get(int TripLegPropertyID)
        {
            TripLegProperty retVal = null;

            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (SQLiteConnection conn = new SQLiteConnection(FilePath))
                {
                    try
                    {
                        var results = conn.Query<TripLegProperty>("SELECT * FROM TripLegProperty WHERE TripLegPropertyID = ?", TripLegPropertyID);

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
        /// Returns the first row for the leg/key pair. If duplicates exist, only that first row's
        /// ID is reused by Save.
        /// </summary>
        public static TripLegProperty Get(string TripLegGUID, string Key)
        {
            TripLegProperty retVal = null;

            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (SQLiteConnection conn = new SQLiteConnection(FilePath))
                {
                    try
                    {
                        var results = conn.Query<TripLegProperty>("SELECT * FROM TripLegProperty WHERE TripLegGUID = ? AND Key = ?", TripLegGUID, Key);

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
        /// Upsert keyed on the pair (TripLegGUID, Key); an update takes the stored row's key first,
        /// since Update writes by the table's primary key.
        /// </summary>
        public static void Save(TripLegProperty tripLegProperty)
        {
            TripLegProperty existing = Get(tripLegProperty.TripLegGUID, tripLegProperty.Key);

            if (existing == null)
                Insert(tripLegProperty);
            else
            {
                tripLegProperty.TripLegPropertyID = existing.TripLegPropertyID;
                Update(tripLegProperty);
            }
        }

        /// <summary>
        /// Writes a new row. Exceptions are printed and not rethrown.
        /// </summary>
        private static void Insert(TripLegProperty tripLeg)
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
        /// Relies on Save having copied the stored TripLegPropertyID onto the object; without that
        /// ID, Update would not target the existing row.
        /// </summary>
        private static void Update(TripLegProperty tripLeg)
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
        /// Deletes every property row of the leg.
        /// </summary>
        public static void Delete(string TripLegGUID)
        {
            string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            DataHolder dataHolder = DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (SQLiteConnection conn = new SQLiteConnection(FilePath))
                {
                    // Can remove zero or many rows. Unlike the reads, this has no try/catch, so
                    // errors propagate.
                    int result = conn.Execute("DELETE FROM TripLegProperty WHERE TripLegGUID = ?", TripLegGUID);
                    conn.Commit();
                }
            }
        }

        #endregion
    }
}
