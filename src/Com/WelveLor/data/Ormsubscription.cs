/*
 * Keeps the current subscription, with its length, validity date and service switches, in the
 * Subscription table of VMExpense.db3, a separate file from the VMVault.db3 used by the other
 * stores, though the same DataHolder lock guards it. Subscription has no primary key, so rows are
 * replaced rather than updated: Save deletes by GUID and then inserts. Get treats the first row as
 * current, and Purge deletes expired rows only once a current subscription with a ValidTo date
 * exists.
 */
using System;
using System.IO;
using Com.WelveLor;
using SQLite;

namespace com.welvelor.data
{
    /// <summary>
    /// Reference data for a Subscription
    /// </summary>
    [Table("Subscription")]
    public class Subscription
    {
        /// <summary>
        /// Not marked as the key, so nothing here stops two rows from sharing it.
        /// </summary>
        public string SubscriptionGUID { get; set; }
        public string SubscriptionName { get; set; }
        public int SubscriptionLength { get; set; }
        public string SubscriptionType { get; set; }
        /// <summary>
        /// Null means no end date; Purge neither deletes such a row nor runs at all when the
        /// current row has one.
        /// </summary>
        public DateTime? ValidTo { get; set; }
        public string CustomerSubscriptionGUID { get; set; }
        public string UserSubscriptionGUID { get; set; }
        public bool ServiceVault { get; set; }
        public bool ServiceTravel { get; set; }
        public bool ServiceExpense { get; set; }
        public bool ServiceTax { get; set; }
        public bool ServiceImmigration { get; set; }
        public bool ServicePulse { get; set; }
        public bool ServiceClimate { get; set; }
        public bool ServiceSecurity { get; set; }
        public bool ServiceTravelActiveTracking { get; set; }
        public bool ServiceTravelPassiveTracking { get; set; }
        public bool ServiceTravelEmailParsing { get; set; }
    }

    public static class OrmSubscription
    {
        /// <summary>
        /// Creates the database if it doesn't already exist
        /// </summary>
        public static void Initialize()
        {
            // Unlike the Airline and tracking stores, a failure to create this table is swallowed
            // without a message.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMExpense.db3");
            lock (DataHolder.getInstance().DatabaseLock)
            {
                using (var database = new SQLiteConnection(path))
                {
                    try
                    {
                        database.CreateTable<Subscription>();
                    }
                    catch { }
                }
            }
        }


        /// <summary>
        /// Get the current Subscription
        /// </summary>
        /// <returns></returns>
        public static Subscription Get()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMExpense.db3");
            Subscription subscription = null;

            lock (DataHolder.getInstance().DatabaseLock)
            {
                using (var database = new SQLiteConnection(path))
                {
                    try
                    {
                        // With no ORDER BY, which row counts as current when there are several is
                        // left to SQLite.
                        var subscriptions = database.Query<Subscription>("SELECT * FROM Subscription");
                        if (subscriptions.Count > 0)
                            subscription = subscriptions[0];

                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }

            return subscription;
        }

        /// <summary>
        /// Saves a subscription to the local database
        /// </summary>
        /// <param name="Subscription"></param>
        public static void Save(Subscription Subscription)
        {
            // Get also returns null after a read error, which makes Save insert without deleting
            // first.
            var result = Get();
            if (result == null)
                Insert(Subscription);
            else
            {
                // Rows are removed by the incoming SubscriptionGUID, so a stored row with a
                // different GUID stays alongside the new one, and a null GUID matches nothing.
                Delete(Subscription.SubscriptionGUID);
                Insert(Subscription);
            }
        }


        /// <summary>
        /// Inserts a new subscription in to the database
        /// </summary>
        /// <param name="Subscription"></param>
        private static void Insert(Subscription Subscription)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMExpense.db3");
            lock (DataHolder.getInstance().DatabaseLock)
            {
                using (var database = new SQLiteConnection(path))
                {
                    try
                    {
                        // With no key, every successful insert adds a row, so repeated inserts
                        // produce duplicates.
                        database.Insert(Subscription);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }
        }


        /// <summary>
        /// Deletes a subscription
        /// </summary>
        /// <param name="SubscriptionGUID"></param>
        public static void Delete(string SubscriptionGUID)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMExpense.db3");
            lock (DataHolder.getInstance().DatabaseLock)
            {
                using (var database = new SQLiteConnection(path))
                {
                    try
                    {
                        // The DELETE runs through Query, and any error here is swallowed without
                        // logging.
                        var result = database.Query<Subscription>("DELETE FROM Subscription WHERE SubscriptionGUID = ?", SubscriptionGUID);
                    }
                    catch { }
                }
            }
        }


        /// <summary>
        /// Delete all subscriptions that are no longer valid after today
        /// </summary>
        public static void Purge()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "VMExpense.db3");
            var currentSubscription = Get();
            // Nothing is purged when there is no row or when the current one has no ValidTo.
            if ((currentSubscription == null) || (!currentSubscription.ValidTo.HasValue))
                return;

            lock (DataHolder.getInstance().DatabaseLock)
            {
                using (var database = new SQLiteConnection(path))
                {
                    try
                    {
                        // The cutoff is the next UTC midnight, so a ValidTo at any time today or
                        // earlier is deleted, one ending at noon today included; rows with a null
                        // ValidTo fail the comparison and stay, and Get may return null
                        // afterwards.
                        var result = database.Query<Subscription>("DELETE FROM Subscription WHERE ValidTo  < ?", DateTime.UtcNow.Date.AddDays(1));
                    }
                    catch { }
                }
            }
        }
    }
}
