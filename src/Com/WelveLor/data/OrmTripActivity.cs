using System;
using System.Collections.Generic;
using NodaTime;
using SQLite;

namespace com.welvelor.data
{
    /// <summary>
    /// Static data access for TripActivity. It uses the same database file and the same shared lock
    /// as OrmTrip.
    /// </summary>
    public class OrmTripActivity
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
					conn.CreateTable<TripActivity>();
				}
			}
        }
		
		/// <summary>
		/// Returns all activities for one trip. Returns an empty list on error.
		/// </summary>
		public static List<TripActivity> GetAll(String TripGUID)
        {
			// Create new list
			var tripActivities = new List<TripActivity>();
			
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
						tripActivities = conn.Query<TripActivity>("SELECT * FROM TripActivity WHERE TripGUID = ?", new Object[] { TripGUID });
					}
					catch (Exception ex)
					{
						// Write output
						Console.WriteLine(ex.Message);
					}
				}
			}
            
			// Return list
			return tripActivities;
        }
		
		/// <summary>
		/// Activities whose SyncStatus is exactly "Pending".
		/// </summary>
		public static List<TripActivity> GetPending()
        {
			// Create new list
			var tripActivities = new List<TripActivity>();
			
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
						tripActivities = conn.Query<TripActivity>("SELECT * FROM TripActivity WHERE SyncStatus = ?", new Object[] { "Pending" });
					}
					catch (Exception ex)
					{
						// Write output
						Console.WriteLine(ex.Message);
					}
				}
			}
            
			// Return list
			return tripActivities;
        }

		/// <summary>
		/// Returns null when nothing matches or the query fails.
		/// </summary>
		public static TripActivity Get(String TripActivityGUID)
		{
			TripActivity tripActivity = null;
			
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
						var list = conn.Query<TripActivity>("SELECT * FROM TripActivity WHERE TripActivityGUID = ?", new Object[] { TripActivityGUID });
						if (list.Count > 0)
						{
							// Get first item
							tripActivity = list[0];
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
			return tripActivity;
		}
		
		/// <summary>
		/// Returns the earliest-starting activity that starts now or later, or whose end has not
		/// passed in UTC.
		/// </summary>
		public static TripActivity GetNext()
		{
			TripActivity tripActivity = null;
			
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
						var list = conn.Query<TripActivity>("SELECT * FROM TripActivity WHERE StartDateUTC >= ? OR EndDateUTC >= ? ORDER BY StartDateUTC LIMIT 1", new Object[] { System.DateTime.UtcNow, System.DateTime.UtcNow });
						if (list.Count > 0)
						{
							// Get first item
							tripActivity = list[0];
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
			return tripActivity;
		}
		
		/// <summary>
		/// Returns null, not an empty list, if the query fails. The filter is on EndDateUTC and the
		/// sort is on StartDateUTC.
		/// </summary>
		public static List<TripActivity> GetOngoingAndFuture()
		{
			List<TripActivity> tripActivities = null;
			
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
						tripActivities = conn.Query<TripActivity>("SELECT * FROM TripActivity WHERE EndDateUTC >= ? ORDER BY StartDateUTC", new Object[] { System.DateTime.UtcNow });
					}
					catch (Exception ex)
					{
						// Write output
						Console.WriteLine(ex.Message);
					}
				}
			}
            
            // Return our item
			return tripActivities;
		}

        /// <summary>
        /// An upsert keyed on TripActivityGUID. The existence check and the write take the lock
        /// separately.
        /// </summary>
        public static void Save(TripActivity tripActivity)
        {
			// Get existing record
			var item = OrmTripActivity.Get(tripActivity.TripActivityGUID);

			// Check value
			if (item == null)
			{
				// Insert data
				Insert(tripActivity);
			}
			else
			{
				// Update data
				Update(tripActivity);
			}
        }

        private static void Insert(TripActivity tripActivity)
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
						conn.Insert(tripActivity);
						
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

        private static void Update(TripActivity tripActivity)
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
						conn.Update(tripActivity);
						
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
		/// Deletes by primary key using a stub object that only has its GUID set. Exceptions are
		/// not caught here.
		/// </summary>
		public static void Delete(String TripActivityGUID)
        {
			// Get location for database
			var path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "VMVault.db3");

			lock (Com.WelveLor.DataHolder.getInstance().DatabaseLock)
			{
				// Open connection to database
				using (var conn = new SQLiteConnection(path, true))
				{
					// Delete item
					var result = conn.Delete(new TripActivity{ TripActivityGUID = TripActivityGUID });
					
					// Commit changes
					conn.Commit();
				}
			}
        }
    }
}
