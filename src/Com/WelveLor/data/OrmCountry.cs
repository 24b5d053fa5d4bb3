using SQLite;
using System;
using System.Collections.Generic;

namespace com.welvelor.data
{
    /// <summary>
    /// Static data access for the Countries table. Countries are looked up by name, ISOCode3 or
    /// ISOCode2.
    /// </summary>
    public class OrmCountry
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
                    Database.CreateTable<Country>();
                }
            }

        }
        #endregion

        #region Reads

        /// <summary>
        /// Gets all the countries
        /// </summary>
        /// <returns>Countries keyed by ISOCode3</returns>
        public static Dictionary<string, Country> GetAll()
        {
            // Keys are ISOCode3 values. Rows are added in Name order.
            Dictionary<string, Country> r = new Dictionary<string, Country>();
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        // Read table row 
                        List<Country> CountryList = Database.Query<Country>("SELECT * FROM Countries ORDER BY Name");        // Get Country data from Databae

                        // Need to return the item from teh quesry
                        foreach (Country row in CountryList)
                        {
                            // A later row with an ISOCode3 already added is skipped.
                            r.TryAdd(row.ISOCode3, row);
                        }
                    }
                    catch { }
                }
            }

            return r;
        }
        /// <summary>
        /// Reads a single country record for a country name
        /// </summary>
        /// <param name="CountryName">Name of country</param>
        /// <returns>Country specified by name</returns>
        public static Country Get(string CountryName)
        {
            // This stays null when no country has this exact name or the query fails.
            Country Country = null;
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        // Read table row 
                        List<Country> CountryList = Database.Query<Country>("SELECT * FROM Countries WHERE Name = ?", CountryName);        // Get Country data from Databae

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
        /// <summary>
        /// Get a single country by ISOCode3 id
        /// </summary>
        /// <param name="CountryCode"></param>
        /// <returns></returns>
        public static Country GetByCountryCode(string CountryCode)
        {
            // This stays null when no row matches or the query fails.
            Country Country = null;
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            // This method opens its connection without taking DatabaseLock, unlike the other
            // methods in these classes.
            using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
            {
                try
                {
                    // Read table row 
                    List<Country> CountryList = Database.Query<Country>("SELECT * FROM Countries WHERE ISOCode3 = ?", CountryCode);        // Get Country data from Databae

                    // Need to return the item from teh quesry
                    if (CountryList.Count > 0)
                        Country = CountryList[0];
                }
                catch (Exception Ex)
                {
                    Console.WriteLine(Ex.Message);
                }
            }
            return Country;
        }
        /// <summary>
        /// Get a single country by ISOCode2 id
        /// </summary>
        /// <param name="ISOCode2"></param>
        /// <returns></returns>
        public static Country GetByISO2(string ISOCode2)
        {
            // Only the first row with this ISOCode2 is returned.
            Country Country = null;
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        // Read table row 
                        List<Country> CountryList = Database.Query<Country>("SELECT * FROM Countries WHERE ISOCode2 = ?", ISOCode2);        // Get Country data from Databae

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
        /// Saves a Country by inserting it into the database.
        /// </summary>
        /// <param name="Country">Country to be saved</param>
        public static void Save(Country Country)
        {
            // Save always inserts. There is no existence check, so saving an existing country goes
            // straight to Insert.
            Insert(Country);
        }
        #endregion

        #region Internal CRUD Operations

        /// <summary>
        /// Inserts a Country into the database
        /// </summary>
        /// <param name="Country">Country to insert</param>
        private static void Insert(Country Country)
        {
            // Insert failures, such as a duplicate key, are swallowed with no log.
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        Database.Insert(Country);
                        Database.Commit();
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// sqlite-net deletes by primary key, so this only works if ISOCode3 is mapped as the
        /// Country key. Other fields of the temporary object are ignored.
        /// </summary>
        public static void Delete(string ISOCode3)
        {
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    // There is no try here, so exceptions reach the caller, unlike the other
                    // methods. The returned row count is not used.
                    int r = Database.Delete(new Country() { ISOCode3 = ISOCode3 });
                    Database.Commit();
                }
            }
        }
        #endregion
    }

}
