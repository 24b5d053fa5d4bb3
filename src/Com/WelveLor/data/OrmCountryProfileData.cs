using SQLite;
using System;
using System.Collections.Generic;

namespace com.welvelor.data
{
    /// <summary>
    /// Static data access for the CountryProfileData table. Each row belongs to a profile through
    /// CountryProfileID.
    /// </summary>
    public class OrmCountryProfileData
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
                    Database.CreateTable<CountryProfileData>();
                }
            }

        }
        #endregion

        #region Reads
        /// <summary>
        /// Gets all the data of a country profile
        /// </summary>
        /// <returns>Profile data keyed by category</returns>
        public static Dictionary<string, CountryProfileData> GetAll(CountryProfile CountryProfile)
        {
            // Keys are Category values within a single profile.
            Dictionary<string, CountryProfileData> r = new Dictionary<string, CountryProfileData>();
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        // Read table row 
                        List<CountryProfileData> DataList = Database.Query<CountryProfileData>("SELECT * FROM CountryProfileData WHERE CountryProfileID = ?", CountryProfile.CountryProfileID);        // Get Country data from Databae

                        // Need to return the item from teh quesry
                        foreach (CountryProfileData row in DataList)
                        {
                            // A later row with a Category already added is skipped.
                            r.TryAdd(row.Category, row);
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
        /// Saves a CountryProfileData.  If it has a valid key then the

        /// value is updated if it is already in the database.  Otherwise it is inserted into the database.
        /// </summary>
        /// <param name="CountryProfileData">CountryProfileData to be saved</param>
        public static void Save(CountryProfileData CountryProfileData)
        {
            // A CountryProfileDataID of -1 marks a row that has never been stored. Any other ID
            // goes to Update.
            if (CountryProfileData.CountryProfileDataID == -1)
            {
                // Check if it is already in the database//
                Insert(CountryProfileData);        // Insert            
            }
            else
            {
                Update(CountryProfileData);            // Update existing database
            }
        }
        #endregion


        #region Internal CRUD Operations

        /// <summary>
        /// Inserts a CountryProfileData into the database
        /// </summary>
        /// <param name="CountryProfileData">CountryProfileData to insert</param>
        private static void Insert(CountryProfileData CountryProfileData)
        {
            // Insert failures are swallowed silently.
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        Database.Insert(CountryProfileData);
                        Database.Commit();
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// Updates a CountryProfileData in the database for a given key
        /// </summary>
        /// <param name="CountryProfileData">CountryProfileData to update in database</param>
        private static void Update(CountryProfileData CountryProfileData)
        {
            // Update matches by primary key, and failures are swallowed silently.
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        Database.Update(CountryProfileData);
                        Database.Commit();
                    }
                    catch { }
                }
            }
        }
        #endregion
    }
}
