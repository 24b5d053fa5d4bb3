using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.welvelor.data
{
    /// <summary>
    /// Static data access for the Alerts table. It has date-windowed reads, single deletes and an
    /// age-based purge, and all calls go through the shared DatabaseLock.
    /// </summary>
    public class OrmAlert
    {
        #region Table Creation and Initial Query
        /// <summary>
        /// This function creates the tables
        /// </summary>
        public static void Initialize()
        {
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    Database.CreateTable<Alert>();
                }
            }
        }
        #endregion

        #region Reads


        /// <summary>
        /// Reads a single Alert record for a Alert ID
        /// </summary>
        /// <param name="AlertID">Alert ID</param>
        /// <returns>Alert specified by ID</returns>
        public static Alert Get(int AlertID)
        {
            // This stays null when nothing matches or the query fails.
            Alert Alert = null;
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        // Read table row 
                        List<Alert> AlertList = Database.Query<Alert>("SELECT * FROM Alerts WHERE AlertID = ?", AlertID);        // Get Alert data from Databae

                        // Need to return the item from teh quesry
                        foreach (Alert row in AlertList)
                        {
                            // Every row overwrites the previous one, so if several rows share the
                            // AlertID the last one returned wins.
                            Alert = row;
                        }
                    }
                    catch (Exception Ex)
                    {
                        Console.WriteLine(Ex.Message);
                    }
                }
            }

            return Alert;
        }
        /// <summary>
        ///  Gets All the alerts for a country
        /// </summary>
        /// <param name="country"></param>
        /// <returns></returns>
        public static List<Alert> GetByCountry(Country country)
        {
            // An empty list is returned both when there are no matches and when the query throws.
            List<Alert> r = new List<Alert>();
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        // Read table row 
                        List<Alert> AlertList = Database.Query<Alert>("SELECT * FROM Alerts WHERE Country = ? AND AlertDateTime > ? AND ( ReadStatus IS NULL OR ReadStatus <> ? ) ORDER BY AlertDateTime DESC", country.ISOCode3, DateTime.UtcNow.AddDays(-7).Date, "Cleared");        // Get Alert data from Databae
                        // The rows are copied one by one into the list created above.
                        foreach(Alert a in AlertList)
                        {
                            r.Add(a);
                        }
                    }
                    catch (Exception Ex)
                    {
                        Console.WriteLine(Ex.Message);
                    }
                }
            }
            return r;
        }
        /// <summary>
        ///  Gets the latest x alerts for a country
        /// </summary>
        /// <param name="country"></param>
        /// <returns></returns>
        public static List<Alert> GetLatestByCountry(Country country, int count)
        {
            List<Alert> r = new List<Alert>();
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        // Read table row 
                        List<Alert> AlertList = Database.Query<Alert>("SELECT * FROM Alerts WHERE Country = ? AND AlertDateTime > ? ORDER BY AlertDateTime DESC LIMIT ?", country.ISOCode3, DateTime.UtcNow.AddDays(-7).Date, count);        // Get Alert data from Databae
                        foreach (Alert a in AlertList)
                        {
                            r.Add(a);
                        }
                    }
                    catch (Exception Ex)
                    {
                        Console.WriteLine(Ex.Message);
                    }
                }
            }
            return r;
        }
        /// <summary>
        /// Gets All the unread alerts for a country
        /// </summary>
        /// <param name="country"></param>
        /// <returns></returns>
        public static List<Alert> GetUnReadByCountry(Country country)
        {
            List<Alert> r = new List<Alert>();
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        // Read table row 
                        List<Alert> AlertList = Database.Query<Alert>("SELECT * FROM Alerts WHERE Country = ? AND AlertDateTime > ? AND ( ReadStatus IS NULL OR ReadStatus = ? ) ORDER BY AlertDateTime DESC", country.ISOCode3, DateTime.UtcNow.AddMonths(-1).Date, "UnRead");        // Get Alert data from Databae
                        foreach (Alert a in AlertList)
                        {
                            r.Add(a);
                        }
                    }
                    catch (Exception Ex)
                    {
                        Console.WriteLine(Ex.Message);
                    }
                }
            }
            return r;
        }
        /// <summary>
        /// Gets all the alerts keyed by alert ID
        /// </summary>
        /// <returns></returns>
        public static Dictionary<int, Alert> GetAll()
        {
            // Keys are AlertID values. Rows are added in ascending AlertDateTime order.
            Dictionary<int, Alert> r = new Dictionary<int, Alert>();
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        // Read table row 
                        List<Alert> AlertList = Database.Query<Alert>("SELECT * FROM Alerts ORDER BY AlertDateTime");        // Get Alert data from Databae

                        // Need to return the item from teh quesry
                        foreach (Alert a in AlertList)
                        {
                            // A later row with an AlertID already added is skipped.
                            r.TryAdd(a.AlertID, a);
                        }
                    }
                    catch { }
                }
            }

            return r;
        }
        #endregion

        #region Writes/Updates
        /// <summary>
        /// Saves a Alert.  If it has a valid key then the value is updated if it is already in the database.  Otherwise it is inserted into the database.
        /// </summary>
        /// <param name="Alert">Alert to be saved</param>
        public static void Save(Alert Alert)
        {
            // An InternalAlertID of -1 marks an alert that has never been stored. Any other value
            // is treated as existing and goes to Update, which matches rows by primary key.
            if (Alert.InternalAlertID == -1)
            {
                // Check if it is already in the database//
                Insert(Alert);        // Insert            
            }
            else
            {
                Update(Alert);            // Update existing database
            }
        }
        #endregion
        #region Deletes

        /// <summary>
        /// Removes every row with this AlertID. Failures are swallowed without logging.
        /// </summary>
        public static void Delete(int AlertID)
        {
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        // Query is used to run the DELETE, and its empty result list is discarded.
                        Database.Query<Alert>("DELETE FROM Alerts WHERE AlertID = ?", AlertID);
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// Purges all the alerts older than 30 days
        /// </summary>
        public static void Purge()
        {
            // The cutoff is UTC midnight 30 days back. For example, on the 31st anything before
            // the 1st at 00:00 is removed.
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        Database.Query<Alert>("DELETE FROM Alerts WHERE AlertDateTime < ?", DateTime.UtcNow.Date.AddDays(-30));
                    }
                    catch { }
                }
            }
        }
        #endregion

        #region Internal CRUD Operations

        /// <summary>
        /// Inserts a Alert into the database
        /// </summary>
        /// <param name="Alert">Alert to insert</param>
        private static void Insert(Alert Alert)
        {
            // Insert failures are logged to the console only, and the caller is not told.
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        Database.Insert(Alert);
                        Database.Commit();
                    }
                    catch (Exception Ex)
                    {
                        Console.WriteLine(Ex.Message);
                    }
                }
            }
        }
        /// <summary>
        /// Updates a Alert in the database for a given key
        /// </summary>
        /// <param name="Alert">Alert to update in database</param>
        private static void Update(Alert Alert)
        {
            // Update matches by the table's primary key. If no row matches, nothing changes.
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        Database.Update(Alert);
                        Database.Commit();
                    }
                    catch (Exception Ex)
                    {
                        Console.WriteLine(Ex.Message);
                    }
                }
            }
        }

        #endregion
    }
}
