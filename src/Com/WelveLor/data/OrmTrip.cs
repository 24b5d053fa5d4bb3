using System;
using System.Collections.Generic;
using NodaTime;
using SQLite;

namespace com.welvelor.data
{
    /// <summary>
    /// Static data access for the Trip table. Each call opens its own connection to VMVault.db3 in
    /// the personal folder and holds the shared DataHolder database lock while it is open, so calls
    /// from different threads run one at a time.
    /// </summary>
    public class OrmTrip
    {
		// Operations
		public static void Initialize()
        {
			// Get location for database
			var path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

			// The table is created under the shared lock so it cannot race with reads or writes
			// from other threads. CreateTable leaves existing rows in place.
			lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
			{
				// Open connection to database
				using (var conn = new SQLiteConnection(path, true))
				{
					// Make sure table is present
					conn.CreateTable<Trip>();
				}
			}
        }
		
		/// <summary>
		/// Drops only the Trip table. Accommodation, activity, leg and vehicle rows stay, and every
		/// later query fails until Initialize runs again.
		/// </summary>
		public static void Clear()
		{
			// Get location for database
			var path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");
			
			lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
			{
				// Open connection to database
				using (var conn = new SQLiteConnection(path, true))
				{
					// Drop table
					conn.DropTable<Trip>();
				}
			}
		}
		
		/// <summary>
		/// Returns every trip, newest start date first. If the query fails, the error is logged and
		/// an empty list comes back, so callers cannot tell an error from no data.
		/// </summary>
		public static List<Trip> GetAll()
        {
			// Create new list
			var trips = new List<Trip>();
			
			// Get location for database
			var path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

			lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
			{			
				// Open connection to database
				using (var conn = new SQLiteConnection(path, true))
				{
					try
					{
						// Build command
						trips = conn.Query<Trip>("SELECT * FROM Trip ORDER BY StartDate DESC");
					}
					catch (Exception ex)
					{
						// Write output
						Console.WriteLine(ex.Message);
					}
				}
			}
            
			// Return list
			return trips;
        }
		
		/// <summary>
		/// Trips whose SyncStatus is exactly the string "Pending". The match is case-sensitive, so
		/// other spellings are never returned.
		/// </summary>
		public static List<Trip> GetPending()
        {
			// Create new list
			var trips = new List<Trip>();
			
			// Get location for database
			var path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

			lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
			{			
				// Open connection to database
				using (var conn = new SQLiteConnection(path, true))
				{
					try
					{
						// Build command
						trips = conn.Query<Trip>("SELECT * FROM Trip WHERE SyncStatus = ?", new Object[] { "Pending" });
					}
					catch (Exception ex)
					{
						// Write output
						Console.WriteLine(ex.Message);
					}
				}
			}
            
			// Return list
			return trips;
        }
		
		/// <summary>
		/// Looks up a trip by its integer ID. Returns null when nothing matches or the query fails.
		/// </summary>
		public static Trip Get(int TripID)
		{
			Trip trip = null;
			
			// Get location for database
			var path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

			lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
			{
				// Open connection to database
				using (var conn = new SQLiteConnection(path, true))
				{
					try
					{
						// Build command
						var list = conn.Query<Trip>("SELECT * FROM Trip WHERE TripID = ?", new Object[] { TripID });
						if (list.Count > 0)
						{
							// Get first item
							trip = list[0];
						}
					}
					catch (Exception ex)
					{
						// Write output
						Console.WriteLine(ex.Message);
					}
				}
			}
            
            // Return our item
			return trip;
		}

        /// <summary>
        /// Looks up a trip by its GUID string. If several rows share the GUID, the first one
        /// returned wins. Returns null when nothing matches or on error.
        /// </summary>
        public static Trip Get(string TripGUID)
        {
            Trip trip = null;

            // Get location for database
            var path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

            lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
            {
                // Open connection to database
                using (var conn = new SQLiteConnection(path, true))
                {
                    try
                    {
                        // Build command
                        var list = conn.Query<Trip>("SELECT * FROM Trip WHERE TripGUID = ?", new Object[] { TripGUID });
                        if (list.Count > 0)
                        {
                            // Get first item
                            trip = list[0];
                        }
                    }
                    catch (Exception ex)
                    {
                        // Write output
                        Console.WriteLine(ex.Message);
                    }
                }
            }

            // Return our item
            return trip;
        }

        /// <summary>
        /// This is an upsert keyed on TripGUID. Whether to insert or update is decided by a
        /// separate locked read, so two concurrent saves of a new GUID can both insert.
        /// </summary>
        public static void Save(Trip trip)
        {
			// Get existing record
			var item = OrmTrip.Get(trip.TripGUID);

			// Check value
			if (item == null)
			{
				// Insert data
				OrmTrip.Insert(trip);
			}
			else
			{
				// Update ID
				trip.TripGUID = item.TripGUID;
				
				// Update data
				OrmTrip.Update(trip);
			}
        }

        /// <summary>
        /// Private, so callers go through Save. A failed insert is only logged, which means the
        /// caller never learns the row was not written.
        /// </summary>
        private static void Insert(Trip Trip)
        {
			// Get location for database
			var path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");
			
			lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
			{			
				// Open connection to database
				using (var conn = new SQLiteConnection(path, true))
				{
					try 
	                {
						// Insert item
						conn.Insert(Trip);
						
						// Commit changes
						conn.Commit();
					}
	                catch (Exception ex)
	                {
						// Write output
						Console.WriteLine(ex.Message);
					}
				}
			}
        }

        /// <summary>
        /// Update matches rows on the mapped primary key of Trip. A failure is logged and otherwise
        /// ignored.
        /// </summary>
        private static void Update(Trip Trip)
        {
			// Get location for database
			var path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

			lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
			{			
				// Open connection to database
				using (var conn = new SQLiteConnection(path, true))
				{
					try 
	                {
						// Update item
						conn.Update(Trip);
						
						// Commit changes
						conn.Commit();
					}
	                catch (Exception ex)
	                {
						// Write output
						Console.WriteLine(ex.Message);
					}
				}
			}
        }
		
		/// <summary>
		/// Deletes the trip and then its accommodations, activities, legs and vehicles, all keyed
		/// by TripGUID. There is no try/catch and no transaction here, so an exception partway
		/// through leaves the trip gone but some child rows still present.
		/// </summary>
		public static void Delete(string TripGUID)
        {
			// Get location for database
			var path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

			lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
			{			
				// Open connection to database
				using (var conn = new SQLiteConnection(path, true))
				{
					// Delete item
					conn.Query<Trip>("DELETE FROM Trip WHERE TripGUID = ?", new Object[] { TripGUID });

					// Delete accommodations
					conn.Query<TripAccommodation>("DELETE FROM TripAccommodation WHERE TripGUID = ?", new Object[] { TripGUID });

					// Delete activities
					conn.Query<TripActivity>("DELETE FROM TripActivity WHERE TripGUID = ?", new Object[] { TripGUID });

					// Delete itineraries
					conn.Query<TripLeg>("DELETE FROM TripLeg WHERE TripGUID = ?", new Object[] { TripGUID });

					// Delete vehicles
					conn.Query<OrmTripVehicle>("DELETE FROM TripVehicle WHERE TripGUID = ?", new Object[] { TripGUID });
					
					// Commit changes
					conn.Commit();
				}
			}
        }
    }
}
