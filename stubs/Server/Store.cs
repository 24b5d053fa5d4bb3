// Stand-in for the travel service prod-api.example: the service's data, seeded from seed.json and
// kept in memory while the server runs.
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace TravelService
{
    /// <summary>
    /// A signed-up user of the service with the traveller and customer it belongs to.
    /// </summary>
    internal record User(string Username, string Password, string Email, string Name, string Reference,
        int TravellerID, string TravellerGUID, int CustomerID, string CustomerGUID);

    /// <summary>
    /// A seeded location; Props holds its values in the order of its type's properties.
    /// </summary>
    internal record Loc(string Type, string Place, string City, string State, string Country, string Lat, string Lon,
        string TimeZone, string Street, string PostCode, string Phone, string Web, string[] Props);

    /// <summary>
    /// A scheduled flight: local departure time at From, minutes in the air, ISO weekdays (null: daily).
    /// </summary>
    internal record Flight(string Airline, string Number, string From, string To, string Departs, int Minutes, int[] Days,
        string Aircraft);

    /// <summary>
    /// A seeded alert; Issued, Start and End are days from the day the server started.
    /// </summary>
    internal record SeedAlert(int Id, string Country, string LocationType, string State, string City, int Severity,
        int Issued, int Start, int End, string Headline, string Short, string Long, string Source, string Link,
        string Lat, string Lon);

    /// <summary>
    /// The layout of seed.json.
    /// </summary>
    internal record Seed(List<User> Users, List<JsonObject> AppSettings, string TravelTrackingType,
        List<string[]> Countries, List<string[]> States, List<string> TravelTypes, List<string[]> Airlines,
        Dictionary<string, string[]> LocationTypes, List<Loc> Locations, List<Flight> Flights, List<SeedAlert> Alerts,
        Dictionary<string, string[][]> Profiles);

    /// <summary>
    /// A trip or one of its items as kept for its traveller: its trip, when it last changed and its JSON.
    /// </summary>
    internal class Item
    {
        public string Owner;
        public string Trip;
        public string Guid;
        public DateTime Changed;
        public JsonObject Json;
    }

    /// <summary>
    /// Everything one running stand-in knows. Callers lock the store while they read or change it.
    /// </summary>
    public class Store
    {
        internal static readonly List<Store> Live = new List<Store>();
        private const string Fixed = "2024-01-01T00:00:00Z";

        internal readonly Seed S;
        internal readonly DateTime Today = DateTime.UtcNow.Date;
        internal readonly List<JsonObject> Locations = new List<JsonObject>();
        internal readonly JsonArray LocationTypes = new JsonArray();
        internal readonly Dictionary<string, int> TypeIds = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        internal readonly Dictionary<string, int> Airports = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        internal readonly List<Item> Trips = new List<Item>();
        internal readonly Dictionary<string, List<Item>> Items = new Dictionary<string, List<Item>>();
        internal readonly Dictionary<string, object> Subscriptions = new Dictionary<string, object>();
        private readonly Dictionary<string, (User User, DateTime Until)> tickets = new Dictionary<string, (User, DateTime)>();
        private int nextId = 1000;

        /// <summary>
        /// What the service was sent and keeps without serving back: "Devices", "CheckIns", "HomeCountries",
        /// "Documents" and "SignUps", each body as received.
        /// </summary>
        public Dictionary<string, List<JsonObject>> Kept { get; } = new Dictionary<string, List<JsonObject>>
        {
            ["Devices"] = new List<JsonObject>(), ["CheckIns"] = new List<JsonObject>(),
            ["HomeCountries"] = new List<JsonObject>(), ["Documents"] = new List<JsonObject>(),
            ["SignUps"] = new List<JsonObject>(),
        };

        /// <summary>
        /// Loads seed.json from beside this assembly and builds the location types and locations from it.
        /// </summary>
        public Store()
        {
            string path = Path.Combine(Path.GetDirectoryName(typeof(Store).Assembly.Location), "seed.json");
            S = JsonSerializer.Deserialize<Seed>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            int typeId = 0;
            foreach (KeyValuePair<string, string[]> type in S.LocationTypes)
            {
                TypeIds[type.Key] = ++typeId;
                JsonArray props = new JsonArray();
                for (int i = 0; i < type.Value.Length; i++)
                {
                    props.Add(new JsonObject
                    {
                        ["LocationTypePropertyID"] = typeId * 10 + i + 1, ["LocationTypeID"] = typeId,
                        ["DataLocationTypePropertyID"] = typeId * 10 + i + 1, ["PropertyName"] = type.Value[i],
                        ["DefaultValue"] = "", ["ModifiedBy"] = 0, ["LastModified"] = Fixed,
                    });
                }
                LocationTypes.Add(new JsonObject
                {
                    ["LocationTypeID"] = typeId, ["DataLocationTypeID"] = typeId, ["CustomerID"] = 0,
                    ["LocationTypeName"] = type.Key, ["LocationTypeDescription"] = type.Key, ["ModifiedBy"] = 0,
                    ["LastModified"] = Fixed, ["LocationTypeProperties"] = props,
                });
            }
            foreach (Loc l in S.Locations)
            {
                int id = Locations.Count + 1, t = TypeIds[l.Type];
                string country = Country(l.Country)?[2] ?? l.Country;
                JsonArray values = new JsonArray();
                for (int i = 0; i < (l.Props?.Length ?? 0); i++)
                {
                    values.Add(new JsonObject
                    {
                        ["LocationTypePropertyValueID"] = id * 10 + i, ["LocationTypePropertyID"] = t * 10 + i + 1,
                        ["LocationID"] = id, ["LocationPropertyVal"] = l.Props[i], ["ModifiedBy"] = "0", ["LastModified"] = Fixed,
                    });
                }
                Locations.Add(new JsonObject
                {
                    ["LocationDetails"] = new JsonObject
                    {
                        ["LocationID"] = id, ["LocationGUID"] = $"00000000-0000-4000-8000-{id:D12}", ["LocationTypeID"] = t,
                        ["CustomerID"] = 0, ["Place"] = l.Place, ["City"] = l.City, ["County"] = "", ["State"] = l.State ?? "",
                        ["Country"] = country, ["Latitude"] = l.Lat, ["Longitude"] = l.Lon, ["TimeZone"] = l.TimeZone,
                    },
                    ["LocationTypeDetails"] = values,
                    ["Addresses"] = new JsonArray(new JsonObject
                    {
                        ["LocationAddressID"] = id, ["LocationID"] = id, ["StreetAddress1"] = l.Street, ["StreetAddress2"] = "",
                        ["City"] = l.City, ["PostCode"] = l.PostCode ?? "", ["State"] = l.State ?? "", ["Country"] = country,
                    }),
                    ["Emails"] = new JsonArray(),
                    ["Webs"] = l.Web == null ? new JsonArray() : new JsonArray(new JsonObject { ["Web"] = l.Web }),
                    ["Phones"] = l.Phone == null ? new JsonArray() : new JsonArray(new JsonObject { ["Phone"] = l.Phone }),
                });
                if (l.Type == "Airport")
                {
                    Airports[l.Props[0]] = id;
                    Airports[l.Props[1]] = id;
                }
            }
            foreach (string kind in Routes.Kinds.Keys)
            {
                Items[kind] = new List<Item>();
            }
            lock (Live)
            {
                Live.Add(this);
            }
        }

        /// <summary>
        /// The next free id for a trip or trip item.
        /// </summary>
        internal int NextId() => ++nextId;

        /// <summary>
        /// The seeded country [ISO2, ISO3, name] with the given two- or three-letter code, or null.
        /// </summary>
        internal string[] Country(string code) =>
            code == null ? null : S.Countries.Find(c => Same(c[0], code) || Same(c[1], code));

        /// <summary>
        /// A location's details by id, or null.
        /// </summary>
        internal JsonObject Location(int id) =>
            Locations.Find(l => (int)l["LocationDetails"]["LocationID"] == id);

        /// <summary>
        /// The user whose Basic credentials the request carries, or null when they are missing or wrong.
        /// </summary>
        internal User Basic(HttpContext c)
        {
            string header = c.Request.Headers.Authorization.ToString();
            if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            string pair;
            try
            {
                pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            }
            catch (FormatException)
            {
                return null;
            }
            int colon = pair.IndexOf(':');
            return colon < 0 ? null : S.Users.Find(u => Same(u.Username, pair.Substring(0, colon)) && u.Password == pair.Substring(colon + 1));
        }

        /// <summary>
        /// Hands out a new ticket (32 hex digits) for the user, good for twelve hours.
        /// </summary>
        internal string Issue(User user)
        {
            string ticket = Guid.NewGuid().ToString("N");
            lock (this)
            {
                tickets[ticket] = (user, DateTime.UtcNow.AddHours(12));
            }
            return ticket;
        }

        /// <summary>
        /// True when the bare Authorization header is a live ticket; its user is then kept in the request's items.
        /// </summary>
        internal bool Signed(HttpContext c)
        {
            string ticket = c.Request.Headers.Authorization.ToString().Trim();
            lock (this)
            {
                if (tickets.TryGetValue(ticket, out var entry) && entry.Until > DateTime.UtcNow)
                {
                    c.Items["User"] = entry.User;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The subscription the service answers for a traveller: unpaid unless a test paid for it.
        /// </summary>
        internal object Subscription(string travellerGuid) =>
            Subscriptions.TryGetValue(travellerGuid, out object paid) ? paid : Plan(travellerGuid, false, null);

        /// <summary>
        /// A traveller's subscription body, under one GUID whether paid or not: paid enables every service until
        /// validTo (a year from today when null).
        /// </summary>
        internal static object Plan(string travellerGuid, bool paid, DateTime? validTo) => new
        {
            SubscriptionGUID = new Guid(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(travellerGuid))).ToString(),
            SubscriptionName = paid ? "Voyage Annual" : "None",
            SubscriptionLength = paid ? 12 : 0,
            SubscriptionType = paid ? "Paid" : "Unpaid",
            ValidTo = paid ? validTo ?? DateTime.UtcNow.Date.AddYears(1) : (DateTime?)null,
            CustomerSubscriptionGUID = (string)null,
            UserSubscriptionGUID = (string)null,
            ServiceVault = paid, ServiceTravel = paid, ServiceExpense = paid, ServiceTax = paid,
            ServiceImmigration = paid, ServicePulse = paid, ServiceClimate = paid, ServiceSecurity = paid,
            ServiceTravelActiveTracking = paid, ServiceTravelPassiveTracking = paid, ServiceTravelEmailParsing = paid,
        };

        /// <summary>
        /// The certificate for https: the PEM that SSL_CERT_FILE names and the key beside it (.key), re-exported
        /// as PKCS12 so Kestrel can use its private key on Linux.
        /// </summary>
        internal static X509Certificate2 Certificate()
        {
            string pem = Environment.GetEnvironmentVariable("SSL_CERT_FILE");
            if (string.IsNullOrEmpty(pem) || !File.Exists(pem))
            {
                throw new InvalidOperationException("SSL_CERT_FILE must name the prod-api.example certificate that run.sh makes");
            }
            using X509Certificate2 cert = X509Certificate2.CreateFromPemFile(pem, Path.ChangeExtension(pem, ".key"));
            return X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pkcs12), null);
        }

        /// <summary>
        /// Case-insensitive text equality.
        /// </summary>
        internal static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }
}
