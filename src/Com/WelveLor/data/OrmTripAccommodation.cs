using System;
using System.Collections.Generic;
using NodaTime;
using SQLite;

namespace com.welvelor.data
{
    /// <summary>
    /// Static data access for TripAccommodation. It uses the same database file and the same shared
    /// lock as OrmTrip.
    /// </summary>
    public class OrmTripAccommodation
    {
		// Operations
		public static void Initialize()
        {
			// Get location for database
			var path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

			lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
			{
				// Open connection to database
				using (var conn = new SQLiteConnection(path, true))
				{
					// Make sure table is present
					conn.CreateTable<TripAccommodation>();
				}
			}
        }
		
		/// <summary>
		/// Returns all accommodations for one trip, in unspecified order. Returns an empty list on
		/// error.
		/// </summary>
		public static List<TripAccommodation> GetAll(String TripGUID)
        {
			// Create new list
			var tripAccommodations = new List<TripAccommodation>();
			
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
						tripAccommodations = conn.Query<TripAccommodation>("SELECT * FROM TripAccommodation WHERE TripGUID = ?", new Object[] { TripGUID });
					}
					catch (Exception ex)
					{
						// Write output
						Console.WriteLine(ex.Message);
					}
				}
			}
            
			// Return list
			return tripAccommodations;
        }
		
		/// <summary>
		/// Accommodations whose SyncStatus is "Pending", waiting to be synced.
		/// </summary>
		public static List<TripAccommodation> GetPending()
        {
			// Create new list
			var tripAccommodations = new List<TripAccommodation>();
			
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
						tripAccommodations = conn.Query<TripAccommodation>("SELECT * FROM TripAccommodation WHERE SyncStatus = ?", new Object[] { "Pending" });
					}
					catch (Exception ex)
					{
						// Write output
						Console.WriteLine(ex.Message);
					}
				}
			}
            
			// Return list
			return tripAccommodations;
        }
		
		/// <summary>
		/// Returns null when nothing matches or the query fails.
		/// </summary>
		public static TripAccommodation Get(String TripAccommodationGUID)
		{
			TripAccommodation tripAccommodation = null;
			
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
						var list = conn.Query<TripAccommodation>("SELECT * FROM TripAccommodation WHERE TripAccommodationGUID = ?", new Object[] { TripAccommodationGUID });
						if (list.Count > 0)
						{
							// Get first item
							tripAccommodation = list[0];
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
			return tripAccommodation;
		}

		/// <summary>
		/// Returns stays not yet checked in whose window overlaps now, widened by 6 hours on each
		/// side. For example, at 12:00 UTC a stay starting before 18:00 and ending after 06:00
		/// qualifies.
		/// </summary>
		public static List<TripAccommodation> GetPendingCheckIns()
		{
			// Create new list
			var tripAccommodations = new List<TripAccommodation>();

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
						tripAccommodations = conn.Query<TripAccommodation>("SELECT * FROM TripAccommodation WHERE StartDateUTC <= ? AND EndDateUTC >= ? AND CheckedIn = 0", new Object[] { System.DateTime.UtcNow.AddHours(6), System.DateTime.UtcNow.AddHours(-6) });
					}
					catch (Exception ex)
					{
						// Write output
						Console.WriteLine(ex.Message);
					}
				}
			}

			// Return list
			return tripAccommodations;
		}
		
		/// <summary>
		/// Returns stays not checked out whose end has passed, comparing EndDateUTC with the UTC
		/// time now.
		/// </summary>
		public static List<TripAccommodation> GetPendingCheckOuts()
        {
			// Create new list
			var tripAccommodations = new List<TripAccommodation>();
			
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
						tripAccommodations = conn.Query<TripAccommodation>("SELECT * FROM TripAccommodation WHERE EndDateUTC <=? AND CheckedOut = 0", new Object[] { System.DateTime.UtcNow });
					}
					catch (Exception ex)
					{
						// Write output
						Console.WriteLine(ex.Message);
					}
				}
			}
            
			// Return list
			return tripAccommodations;
        }
		
		/// <summary>
		/// Returns the earliest-starting accommodation that has not yet started or is still
		/// ongoing. Returns null if none exists.
		/// </summary>
		public static TripAccommodation GetNext()
		{
			TripAccommodation tripAccommodation = null;
			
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
						var list = conn.Query<TripAccommodation>("SELECT * FROM TripAccommodation WHERE StartDateUTC >= ? OR EndDateUTC >= ? ORDER BY StartDateUTC LIMIT 1", new Object[] { System.DateTime.UtcNow, System.DateTime.UtcNow });
						if (list.Count > 0)
						{
							// Get first item
							tripAccommodation = list[0];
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
			return tripAccommodation;
		}

		/// <summary>
		/// Unlike the other list queries, this returns null, not an empty list, when the query
		/// fails. Callers must check for null.
		/// </summary>
		public static List<TripAccommodation> GetOngoingAndFuture()
		{
			// Stays null when the query throws.
			List<TripAccommodation> tripAccommodations = null;
			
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
						tripAccommodations = conn.Query<TripAccommodation>("SELECT * FROM TripAccommodation WHERE EndDateUTC >= ? ORDER BY StartDateUTC", new Object[] { System.DateTime.UtcNow });
					}
					catch (Exception ex)
					{
						// Write output
						Console.WriteLine(ex.Message);
					}
				}
			}

			// Return our item
			return tripAccommodations;
		}

        /// <summary>
        /// An upsert keyed on TripAccommodationGUID. The insert-or-update decision comes from a
        /// separate read, so concurrent saves of the same new GUID can both insert.
        /// </summary>
        public static void Save(TripAccommodation tripAccommodation)
        {
			// Get existing record
			var item = OrmTripAccommodation.Get(tripAccommodation.TripAccommodationGUID);

			// Check value
			if (item == null)
			{
				// Insert data
				Insert(tripAccommodation);
			}
			else
			{
				// Update data
				Update(tripAccommodation);
			}
        }

        private static void Insert(TripAccommodation tripAccommodation)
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
						conn.Insert(tripAccommodation);
						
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

        private static void Update(TripAccommodation tripAccommodation)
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
						conn.Update(tripAccommodation);
						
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
		/// Delete works on the primary key of the stub object, which only has its GUID set. The
		/// returned row count is not used.
		/// </summary>
		public static void Delete(String TripAccommodationGUID)
        {
			// Get location for database
			var path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

			lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
			{			
				// Open connection to database
				using (var conn = new SQLiteConnection(path, true))
				{
					// Delete item
					var result = conn.Delete(new TripAccommodation{ TripAccommodationGUID = TripAccommodationGUID });
					
					// Commit changes
					conn.Commit();
				}
			}
        }
    }
}
