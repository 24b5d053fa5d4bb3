/*
 * Static data access for the CountryState table in the SQLite file VMVault.db3 in the app's
 * personal folder. Each method builds the file path, takes the DataHolder singleton's
 * DatabaseLock, opens its own short-lived connection, runs one statement and disposes the
 * connection. Initialize must have created the table for the queries to succeed; if a query
 * throws, the error is written to the console and the method returns null. Single-row lookups
 * return the first match or null. Save and Delete report nothing back, so a failed write goes
 * unnoticed by the caller.
 */
using System;
using System.Collections.Generic;
using System.Web;
using SQLite;
using System.IO;

namespace com.welvelor.data.Tax.Rule.CountryRule
{
	public class OrmCountryState
	{
		/// <summary>
		/// Creates the CountryState table from the CountryState type's mapping; if it does not
		/// exist, the SQL in the methods below fails and they return null.
		/// </summary>
		public static void Initialize()
        {
            // The path is rebuilt in every method, so a change to the file name or folder must be
            // made in all of them.
            var databaseFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");

            Com.WelveLor.DataHolder dataHolder = Com.WelveLor.DataHolder.getInstance();
            // The lock object comes from the DataHolder singleton, so callers that take this same
            // lock never use the file at the same time.
            lock (dataHolder.DatabaseLock)
            {
                using (var db = new SQLite.SQLiteConnection(databaseFile, true))
                {
                    db.CreateTable<Selmerix.WelveLor.CountryState>();
                }
            }
        }

        //___________________country state___________
        public static List<Selmerix.WelveLor.CountryState> GetAll()
        {
            // Stays null if the query throws, so callers see null for a failure and an empty list
            // for an empty table.
            List<Selmerix.WelveLor.CountryState> rules = null;

            var databaseFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");
            Com.WelveLor.DataHolder dataHolder = Com.WelveLor.DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (var db = new SQLiteConnection(databaseFile, true))
                {
                    try
                    {
                        rules = db.Query<Selmerix.WelveLor.CountryState>("SELECT * FROM CountryState");
                    }
                    catch (Exception e)
                    {
                        // Failures are only written to the console; the exception does not reach
                        // the caller.
                        Console.WriteLine(e.Message);
                    }
                }
            }
            return rules;
        }

        /// <summary>
        /// CountryCode is bound through the ? parameter rather than placed in the SQL text; no
        /// match gives an empty list, a failure gives null.
        /// </summary>
        public static List<Selmerix.WelveLor.CountryState> GetByCountryCode(String CountryCode)
        {
            List<Selmerix.WelveLor.CountryState> rules = null;
            var databaseFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");
            Com.WelveLor.DataHolder dataHolder = Com.WelveLor.DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (var db = new SQLiteConnection(databaseFile, true))
                {
                    try
                    {
                        rules = db.Query<Selmerix.WelveLor.CountryState>("SELECT * FROM CountryState WHERE CountryCode = ?", CountryCode);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
            }
            return rules;
        }

        /// <summary>
        /// Returns the first row for the country and state code pair or null; if several rows share
        /// the pair, only the first one the query returns is used.
        /// </summary>
        public static Selmerix.WelveLor.CountryState GetByCountryCodeStateCode(String CountryCode, String StateCode)
        {
            List<Selmerix.WelveLor.CountryState> rules = null;
            var databaseFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");
            Com.WelveLor.DataHolder dataHolder = Com.WelveLor.DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (var db = new SQLiteConnection(databaseFile, true))
                {
                    try
                    {
                        rules = db.Query<Selmerix.WelveLor.CountryState>("SELECT * FROM CountryState WHERE CountryCode = ? AND StateCode = ?", CountryCode, StateCode);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
            }
            // Null covers both a failed query and no match; for example, an unknown state code
            // gives Count 0 and falls to the else branch.
            if(rules != null && rules.Count > 0 )
            {
                return rules[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same as the code lookup but matches StateName, so the given name must equal the stored
        /// value under SQLite's = comparison for that column.
        /// </summary>
        public static Selmerix.WelveLor.CountryState GetByCountryCodeState(String CountryCode, String StateName)
        {
            List<Selmerix.WelveLor.CountryState> rules = null;
            var databaseFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");
            Com.WelveLor.DataHolder dataHolder = Com.WelveLor.DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (var db = new SQLiteConnection(databaseFile, true))
                {
                    try
                    {
                        rules = db.Query<Selmerix.WelveLor.CountryState>("SELECT * FROM CountryState WHERE CountryCode = ? AND StateName = ?", CountryCode, StateName);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
            }
            if (rules != null && rules.Count > 0)
            {
                return rules[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Takes the lock and then calls Insert, which takes the same lock again; C# locks are
        /// re-entrant, so the same thread passes the inner lock.
        /// </summary>
        public static void Save(Selmerix.WelveLor.CountryState countryState)
        {
            Com.WelveLor.DataHolder dataHolder = Com.WelveLor.DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                Insert(countryState);
            }
        }

        /// <summary>
        /// Adds one row; any exception is caught and dropped, so the caller cannot tell whether the
        /// row was written.
        /// </summary>
        private static void Insert(Selmerix.WelveLor.CountryState countryState)
        {
            var databaseFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");
            Com.WelveLor.DataHolder dataHolder = Com.WelveLor.DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (var db = new SQLiteConnection(databaseFile, true))
                {
                    try
                    {
                        db.Insert(countryState);
                        db.Commit();
                    }
                    catch (Exception)
                    {
                    }
                }
            }

        }

        /// <summary>
        /// Removes every row for the country, across all its states, by running the DELETE through
        /// Query and discarding the result; errors are dropped as in Insert.
        /// </summary>
        public static void Delete(String CountryCode)
        {
            var databaseFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");
            Com.WelveLor.DataHolder dataHolder = Com.WelveLor.DataHolder.getInstance();
            lock (dataHolder.DatabaseLock)
            {
                using (var db = new SQLiteConnection(databaseFile, true))
                {
                    try
                    {
                        db.Query<Selmerix.WelveLor.CountryState>("DELETE FROM CountryState WHERE CountryCode = ?", CountryCode);
                        db.Commit();
                    }
                    catch (Exception)
                    {
                    }
                }
            }

        }
    }
}
