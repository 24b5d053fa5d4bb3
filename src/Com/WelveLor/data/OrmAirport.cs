using SQLite;
using System;
using System.Collections.Generic;

namespace com.welvelor.data
{
    /// <summary>
    /// Static data access for the Airport table. Every method opens its own connection to
    /// VMVault.db3 and takes the shared DatabaseLock, so calls from different threads run one at a
    /// time.
    /// </summary>
    public class OrmAirport
    {
        #region Table Creation and Initial Query
        /// <summary>
        /// This function creates the tables
        /// </summary>
        public static void Initialize()
        {
            // The file sits in the app's Personal folder. Every Orm class builds this same path,
            // so all tables live in one database file.
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");


            // This is the same lock object that every other Orm class uses, so creating the table
            // cannot overlap with reads or writes to any other table.
            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                // The true argument makes sqlite-net store DateTime values as ticks. Date
                // comparisons in queries depend on every connection using the same setting.
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    Database.CreateTable<Airport>();
                }
            }
        }
        #endregion

        #region Reads


        /// <summary>
        /// Reads a single Airport record for a Airport code
        /// </summary>
        /// <param name="AirportCode">Airport ID</param>
        /// <returns>Airport specified by ID</returns>
        public static Airport Get(string AirportCode)
        {
            // This stays null when no row matches or when the query throws, so callers cannot tell
            // "not found" from "failed".
            Airport Airport = null;
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        // Read table row 
                        List<Airport> AirportList = Database.Query<Airport>("SELECT * FROM Airport WHERE AirportCode = ?", AirportCode);        // Get Airport data from Databae

                        // Need to return the item from teh quesry
                        if (AirportList.Count > 0)
                        {
                            // Only the first match is used. If several rows share the code, which
                            // one comes back depends on SQLite's row order.
                            Airport = AirportList[0];
                        }
                    }
                    catch (Exception Ex)
                    {
                        // Errors are only written to the console and never rethrown.
                        Console.WriteLine(Ex.Message);
                    }
                }
            }

            return Airport;
        }
        #endregion

        #region Writes/Updates
        /// <summary>
        /// Saves a Airport.  If it has a valid key then the

        /// value is updated if it is already in the database.  Otherwise it is inserted into the database.
        /// </summary>
        /// <param name="airport">Airport to be saved</param>
        public static void Save(Airport airport)
        {
            // Existence is decided by looking up AirportCode. Get, Insert and Update each take the
            // lock separately, so the check and the write are not one atomic step.
            Airport a = Get(airport.AirportCode);
            if (a == null)
            {
                // Check if it is already in the database//
                Insert(airport);        // Insert            
            }
            else
            {
                // Update relies on sqlite-net's primary key mapping for Airport to find the row to
                // overwrite.
                Update(airport);            // Update existing database
            }
        }
        #endregion


        #region Internal CRUD Operations

        /// <summary>
        /// Inserts a Airport into the database
        /// </summary>
        /// <param name="Airport">Airport to insert</param>
        private static void Insert(Airport Airport)
        {
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        Database.Insert(Airport);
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
        /// Updates a Airport in the database for a given key
        /// </summary>
        /// <param name="Airport">Airport to update in database</param>
        private static void Update(Airport Airport)
        {
            string DatabasePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                using (SQLiteConnection Database = new SQLiteConnection(DatabasePath, true))
                {
                    try
                    {
                        Database.Update(Airport);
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
