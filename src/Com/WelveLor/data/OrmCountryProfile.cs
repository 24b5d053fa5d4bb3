using SQLite;
using System;
using System.Collections.Generic;

namespace com.welvelor.data
{
    /// <summary>
    /// Static data access for the CountryProfile table. Deleting a profile also removes its rows in
    /// CountryProfileData.
    /// </summary>
    public class OrmCountryProfile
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
                    Database.CreateTable<CountryProfile>();
                }
            }

        }
        #endregion


        #region Reads

        /// <summary>
        /// Gets all the country profiles
        /// </summary>
        /// <returns>Country profiles keyed by country code</returns>
        public static Dictionary<string, CountryProfile> GetAll()
        {
            // Keys are CountryCode values. A duplicate code makes Add throw, and the catch then
            // returns a partial dictionary.
            Dictionary<string, CountryProfile> r = new Dictionary<string, CountryProfile>();
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        // Read table row 
                        List<CountryProfile> CountryList = Database.Query<CountryProfile>("SELECT * FROM CountryProfile ORDER BY CountryCode");        // Get Country data from Databae

                        // Need to return the item from teh quesry
                        foreach (CountryProfile row in CountryList)
                        {
                            // Rows are added in CountryCode order.
                            r.Add(row.CountryCode, row);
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
        /// Reads a single country profile record for a country code
        /// </summary>
        /// <param name="CountryCode">Country</param>
        /// <returns>Country profile specified by country code</returns>
        public static CountryProfile Get(string CountryCode)
        {
            // This stays null when no profile has this code or the query fails.
            CountryProfile Country = null;
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        // Read table row 
                        List<CountryProfile> CountryList = Database.Query<CountryProfile>("SELECT * FROM CountryProfile WHERE CountryCode = ?", CountryCode);        // Get Country data from Databae

                        // Need to return the item from teh quesry
                        if (CountryList.Count > 0)
                            Country = CountryList[0];
                    }
                    catch (Exception Ex)
                    {
                        Console.WriteLine(Ex.Message);
                    }
                }
            }

            return Country;
        }
        #endregion


        #region Writes/Updates
        /// <summary>
        /// Saves a CountryProfile.  If it has a valid key then the

        /// value is updated if it is already in the database.  Otherwise it is inserted into the database.
        /// </summary>
        /// <param name="CountryProfile">CountryProfile to be saved</param>
        public static void Save(CountryProfile CountryProfile)
        {
            // A CountryProfileID of -1 marks a profile that has never been stored. Any other ID is
            // assumed to exist already.
            if (CountryProfile.CountryProfileID == -1)
            {
                // Check if it is already in the database//
                Insert(CountryProfile);        // Insert            
            }
            else
            {
                Update(CountryProfile);            // Update existing database 
            }
        }
        #endregion

        #region Internal CRUD Operations
        /// <summary>
        /// Inserts a CountryProfile into the database
        /// </summary>
        /// <param name="CountryProfile">CountryProfile to insert</param>
        private static void Insert(CountryProfile CountryProfile)
        {
            // Insert failures are logged to the console only.
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        Database.Insert(CountryProfile);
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
        /// Updates a CountryProfile in the database for a given key
        /// </summary>
        /// <param name="CountryProfile">CountryProfile to update in database</param>
        private static void Update(CountryProfile CountryProfile)
        {
            // Update matches by primary key. If no row matches, nothing changes.
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        Database.Update(CountryProfile);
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
        /// Deletes a CountryProfile for a ppassed profile
        /// </summary>
        /// <param name="CountryProfile"></param>
        public static void Delete(CountryProfile CountryProfile)
        {
            // The profile row and its data rows are deleted by the same CountryProfileID inside
            // one try. If the first delete throws, the data rows are left in place.
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        // The profile row is deleted first, then its CountryProfileData rows.
                        Database.Query<CountryProfile>("DELETE FROM CountryProfile WHERE CountryProfileID = ?", CountryProfile.CountryProfileID);
                        Database.Query<CountryProfileData>("DELETE FROM CountryProfileData WHERE CountryProfileID = ?", CountryProfile.CountryProfileID);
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
        /// Deletes all country profiles
        /// </summary>
        public static void DeleteAll()
        {
            // This empties both tables. Unlike Delete, there is no Commit call here.
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        // Profiles are cleared before their data rows. A failure between the two
                        // statements leaves data rows with no profile.
                        Database.Query<CountryProfile>("DELETE FROM CountryProfile");
                        Database.Query<CountryProfileData>("DELETE FROM CountryProfileData");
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
