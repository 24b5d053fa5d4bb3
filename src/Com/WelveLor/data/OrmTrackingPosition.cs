/*
 * Keeps a local log of device positions in the TrackingPosition table of VMVault.db3, and defines
 * the position record itself. OrmTrackingPosition opens a fresh connection for each call under the
 * shared DataHolder lock, and Initialize must create the table first. Positions are keyed by a
 * GUID made in the constructor, so Save inserts a new position and updates one already stored.
 * GetAll and GetLatest read positions in time order, and Purge drops old ones. Most failures are
 * logged to the console and otherwise ignored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SQLite;
using Com.WelveLor;

namespace com.welvelor.data
{
    /// <summary>
    /// CRUD operations on the offline database for tracking position
    /// </summary>
    public class OrmTrackingPosition
    {
        /// <summary>
        /// Creates the database if it doesn't already exist
        /// </summary>
        public static void Initialize()
        {
            // CreateTable adds the table when it is absent and keeps existing rows; with no try
            // block here, a failure reaches the caller.
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");
            lock (DataHolder.getInstance().DatabaseLock)
            {
                using (var database = new SQLiteConnection(path))
                {
                    // Without a Table attribute on TrackingPosition, sqlite-net names the table
                    // after the class, and the queries below rely on that name.
                    database.CreateTable<TrackingPosition>();
                }
            }
        }

        /// <summary>
        /// Returns all the tracking position sorted by time
        /// </summary>
        /// <returns></returns>
        public static List<TrackingPosition> GetAll()
        {
            var trackingPositions = new List<TrackingPosition>();

            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");
            lock (DataHolder.getInstance().DatabaseLock)
            {
                using (var database = new SQLiteConnection(path))
                {
                    try
                    {
                        // The list is replaced by the query result; if the query throws, the empty
                        // list made above is returned instead.
                        trackingPositions = database.Query<TrackingPosition>("SELECT * FROM TrackingPosition ORDER BY TimeStamp");
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }

            return trackingPositions;
        }

        /// <summary>
        /// Returns a specified number of the latest tracking positions, with the latest being first
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public static List<TrackingPosition> GetLatest(int count)
        {
            var trackingPositions = new List<TrackingPosition>();

            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");
            lock (DataHolder.getInstance().DatabaseLock)
            {
                using (var database = new SQLiteConnection(path))
                {
                    try
                    {
                        // Newest first: count 3 returns the three latest positions, 0 returns
                        // none, and a negative count lifts SQLite's limit so every row comes back.
                        trackingPositions = database.Query<TrackingPosition>("SELECT * FROM TrackingPosition ORDER BY TimeStamp DESC LIMIT ?", count);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }

            return trackingPositions;
        }

        /// <summary>
        /// Get a specific tracking position
        /// </summary>
        /// <param name="TrackingPositionName"></param>
        /// <returns></returns>
        public static TrackingPosition Get(string TrackingPositionName)
        {
            TrackingPosition trackingPosition = null;

            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");
            // The lock is held for the connection's whole lifetime, so Save takes it twice, once
            // in Get and once in Insert or Update.
            lock (DataHolder.getInstance().DatabaseLock)
            {
                using (var database = new SQLiteConnection(path))
                {
                    try
                    {
                        // The argument is matched against GUID, the primary key, so at most one
                        // row comes back.
                        var trackingPositions = database.Query<TrackingPosition>("SELECT * FROM TrackingPosition WHERE GUID = ?", TrackingPositionName);
                        if (trackingPositions.Count > 0)
                            trackingPosition = trackingPositions[0];
                    
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }

            return trackingPosition;
        }

        /// <summary>
        /// Saves a tracking position to the local database
        /// </summary>
        /// <param name="TrackingPosition"></param>
        public static void Save(TrackingPosition TrackingPosition)
        {
            // A fresh TrackingPosition carries a new GUID from its constructor, so it is inserted;
            // one read back from the table is updated in place.
            var result = Get(TrackingPosition.GUID);
            if (result == null)
                Insert(TrackingPosition);
            else
                Update(TrackingPosition);
        }

        /// <summary>
        /// Inserts a new tracking position in to the database
        /// </summary>
        /// <param name="TrackingPosition"></param>
        private static void Insert(TrackingPosition TrackingPosition)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");
            lock (DataHolder.getInstance().DatabaseLock)
            {
                using (var database = new SQLiteConnection(path))
                {
                    try
                    {
                        // Insert writes the given GUID, so inserting the same object twice fails
                        // on the key and is only logged.
                        database.Insert(TrackingPosition);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }
        }
        
        /// <summary>
        /// Updates a tracking position
        /// </summary>
        /// <param name="TrackingPosition"></param>
        private static void Update(TrackingPosition TrackingPosition)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");
            lock (DataHolder.getInstance().DatabaseLock)
            {
                using (var database = new SQLiteConnection(path))
                {
                    try
                    {
                        // Update finds the row by GUID and overwrites every column, Status
                        // included.
                        database.Update(TrackingPosition);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes a tracking position
        /// </summary>
        /// <param name="TrackingPosition"></param>
        public static void Delete(TrackingPosition TrackingPosition)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");
            lock (DataHolder.getInstance().DatabaseLock)
            {
                using (var database = new SQLiteConnection(path))
                {
                    try
                    {
                        // Delete removes the row whose GUID matches; an object that was never
                        // stored removes nothing.
                        database.Delete(TrackingPosition);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Delete all records > 7 days
        /// </summary>
        public static void Purge()
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMVault.db3");
            lock (DataHolder.getInstance().DatabaseLock)
            {
                using (var database = new SQLiteConnection(path))
                {
                    try
                    {
                        // The cutoff is midnight UTC seven days before today's UTC date, so rows
                        // stamped before that midnight go and a row from later that day stays,
                        // whatever the time of the call; any failure is swallowed without logging.
                        var result = database.Query<Alert>("DELETE FROM TrackingPosition WHERE TimeStamp < ?", DateTime.UtcNow.Date.AddDays(-7));
                    }
                    catch { }
                }
            }
        }
    }

    /// <summary>
    /// Reference data for a TrackingPosition
    /// </summary>
    public class TrackingPosition
    {
        public const string STATUS_SENT = "Sent";
        public const string STATUS_PENDING = "Pending";

        /// <summary>
        /// Each instance gets its own random GUID and pending status, so two positions share a key
        /// only if GUID is set by hand.
        /// </summary>
        public TrackingPosition()
        {
            GUID = System.Guid.NewGuid().ToString();
            Status = STATUS_PENDING;
        }

        [PrimaryKey, Column("GUID")]
        public string GUID { get; set; }
        /// <summary>
        /// Coordinates are doubles here, while Location and Alert keep theirs as text.
        /// </summary>
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public bool Emergency { get; set; }
        public double Speed { get; set; }
        public double Course { get; set; }
        public int BatteryLevel { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// TimeStamp is the value that GetAll, GetLatest and Purge sort and filter on.
        /// </summary>
        public DateTime TimeStamp { get; set; }
    }
}
