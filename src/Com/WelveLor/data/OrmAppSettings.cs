using SQLite;
using System;
using System.Collections.Generic;

namespace com.welvelor.data
{
    /// <summary>
    /// Static data access for the AppSettings table. The stored settings are treated as a single
    /// logical record.
    /// </summary>
    public class OrmAppSettings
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
                    Database.CreateTable<AppSettings>();
                }
            }
        }
        #endregion

        #region Reads


        /// <summary>
        /// Reads the AppSettings record
        /// </summary>
        /// <returns>AppSettings stored in the database</returns>
        public static AppSettings Get()
        {
            // This stays null when the table is empty or the read fails.
            AppSettings AppSettings = null;
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        // Read table row 
                        List<AppSettings> AppSettingsList = Database.Query<AppSettings>("SELECT * FROM AppSettings");        // Get AppSettings data from Databae

                        // Need to return the item from teh quesry
                        foreach (AppSettings row in AppSettingsList)
                        {
                            // When more than one row exists, the last row returned is the one
                            // kept.
                            AppSettings = row;
                        }
                    }
                    catch (Exception Ex)
                    {
                        Console.WriteLine(Ex.Message);
                    }
                }
            }

            return AppSettings;
        }

        /// <summary>
        /// Gets an unregistered app settings
        /// </summary>
        /// <returns></returns>
        public static AppSettings GetInstance()
        {
            // This reads only the row whose CustomerID is -1, which the summary calls
            // unregistered. It returns null if no such row exists.
            AppSettings AppSettings = null;
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        // Read table row 
                        List<AppSettings> AppSettingsList = Database.Query<AppSettings>("SELECT * FROM AppSettings WHERE CustomerID = -1");        // Get AppSettings data from Databae

                        // Need to return the item from teh quesry
                        foreach (AppSettings row in AppSettingsList)
                        {
                            // As in Get, the last matching row wins.
                            AppSettings = row;
                        }
                    }
                    catch (Exception Ex)
                    {
                        Console.WriteLine(Ex.Message);
                    }
                }
            }

            return AppSettings;
        }
        #endregion

        #region Writes/Updates
        /// <summary>
        /// Saves a AppSettings.  If it has a valid key then the

        /// value is updated if it is already in the database.  Otherwise it is inserted into the database.
        /// </summary>
        /// <param name="AppSettings">AppSettings to be saved</param>
        public static void Save(AppSettings AppSettings)
        {
            // The stored settings are updated when they belong to the same customer, the table's
            // primary key; otherwise the settings passed in are inserted.
            AppSettings OrmAll = Get();
            if (OrmAll == null || OrmAll.CustomerID != AppSettings.CustomerID)
            {
                // Check if it is already in the database//
                Insert(AppSettings);        // Insert            
            }
            else
            {
                Update(AppSettings);            // Update existing database
            }
        }
        #endregion


        #region Internal CRUD Operations

        /// <summary>
        /// Inserts a AppSettings into the database
        /// </summary>
        /// <param name="AppSettings">AppSettings to insert</param>
        private static void Insert(AppSettings AppSettings)
        {
            // Any failure is logged to the console and swallowed.
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        Database.Insert(AppSettings);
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
        /// Updates a AppSettings in the database for a given key
        /// </summary>
        /// <param name="AppSettings">AppSettings to update in database</param>
        private static void Update(AppSettings AppSettings)
        {
            // The row is matched by primary key through sqlite-net. Failures are logged only.
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        Database.Update(AppSettings);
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
