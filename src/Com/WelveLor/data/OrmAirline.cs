/*
 * Stores Airline rows in the VMVault.db3 file in the user's personal folder. Every method that
 * touches the database opens its own connection and holds the shared DataHolder database lock
 * while it is open, so these calls run one at a time against each other. Initialize must create
 * the table before the other calls. The reads log any exception and return an empty list or null,
 * and Save chooses Insert or Update by first looking the airline up by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SQLite;
using Com.WelveLor;

namespace com.welvelor.data
{
    /// <summary>
    /// CRUD operations on the offline database for reference data
    /// </summary>
    public class OrmAirline
    {
        /// <summary>
        /// Creates the database if it doesn't already exist
        /// </summary>
        public static void Initialize()
        {
            // Each method rebuilds this same path, so moving the data to another file means
            // changing every copy at once.
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");
            lock (DataHolder.getInstance().DatabaseLock)
            {
                // CreateTable adds the Airline table when it is missing and keeps the rows of an
                // existing one; with no catch here, a failure reaches the caller.
                using (var database = new SQLiteConnection(path))
                {
                    database.CreateTable<Airline>();
                }
            }
        }

        /// <summary>
        /// Returns all the airlines
        /// </summary>
        /// <returns></returns>
        public static List<Airline> GetAll()
        {
            var airlines = new List<Airline>();

            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");
            lock (DataHolder.getInstance().DatabaseLock)
            {
                using (var database = new SQLiteConnection(path))
                {
                    try
                    {
                        // Rows come back sorted by Name; on failure the list stays empty, which a
                        // caller cannot tell apart from an empty table.
                        var result = database.Query<Airline>("SELECT * FROM Airline ORDER BY Name");
                        foreach (Airline business in result)
                            airlines.Add(business);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }

            return airlines;
        }

        /// <summary>
        /// Gets a specific airline
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public static Airline Get(string Name)
        {
            Airline airline = null;

            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");
            lock (DataHolder.getInstance().DatabaseLock)
            {
                using (var database = new SQLiteConnection(path))
                {
                    try
                    {
                        // Airlines are matched on the exact Name, which is unique.
                        var businesses = database.Query<Airline>("SELECT * FROM Airline WHERE Name = ?", Name);
                        // A null Name matches no row, because SQL's = never matches NULL, so
                        // Get(null) returns null.
                        if (businesses.Count > 0)
                            airline = businesses[0];

                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }

            return airline;
        }

        /// <summary>
        /// Gets a specific airline
        /// </summary>
        /// <param name="IATACode"></param>
        /// <returns></returns>
        public static Airline GetByAirlineCode(string IATACode)
        {
            Airline airline = null;

            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");
            lock (DataHolder.getInstance().DatabaseLock)
            {
                using (var database = new SQLiteConnection(path))
                {
                    try
                    {
                        // IATACode is not the key, so several rows may match; the first one SQLite
                        // returns is used, and a null code matches nothing.
                        var businesses = database.Query<Airline>("SELECT * FROM Airline WHERE IATACode = ?", IATACode);
                        if (businesses.Count > 0)
                            airline = businesses[0];

                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }

            return airline;
        }

        /// <summary>
        /// Saves a airline to the local database
        /// </summary>
        /// <param name="airline"></param>
        public static void Save(Airline airline)
        {
            // A failed lookup also yields null, so a database error here leads to an insert
            // attempt.
            var result = Get(airline.Name);
            if (result == null)
                Insert(airline);
            else
            {
                // Update finds the stored row by its Name, the table's primary key.
                Update(airline);
            }
        }

        /// <summary>
        /// Inserts a new airline in to the database
        /// </summary>
        /// <param name="Airline"></param>
        private static void Insert(Airline Airline)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");
            lock (DataHolder.getInstance().DatabaseLock)
            {
                using (var database = new SQLiteConnection(path))
                {
                    try
                    {
                        // Inserting a Name that is already stored breaks the primary key; the
                        // error is logged and the stored row is left as it was.
                        database.Insert(Airline);
                        database.Commit();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }
        }
   
        /// <summary>
        /// Updates an airline
        /// </summary>
        /// <param name="Airline"></param>
        private static void Update(Airline Airline)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");
            lock (DataHolder.getInstance().DatabaseLock)
            {
                using (var database = new SQLiteConnection(path))
                {
                    try
                    {
                        // Update writes every column of the row whose Name equals this airline's;
                        // if no such row exists, nothing changes.
                        database.Update(Airline);
                        database.Commit();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }
        }
    }
}
