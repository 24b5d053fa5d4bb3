// Stand-in for the travel service prod-api.example: every call the app makes, with its real effect on the
// in-memory store.
using System.Globalization;
using System.Text.Json.Nodes;

namespace TravelService
{
    /// <summary>
    /// Maps the service's calls. Each is served under /v1.0, /v1.1 and /v1.2 alike; all but sign-in, sign-up
    /// and device registration need a live ticket in a bare Authorization header.
    /// </summary>
    internal static class Routes
    {
        /// <summary>
        /// The trip items, with their GUID and ID field names and the fields the service sets on a new one.
        /// </summary>
        internal static readonly Dictionary<string, (string Guid, string Id, string Defaults)> Kinds = new()
        {
            ["TripLegs"] = ("TripLegGUID", "TripLegID",
                "{\"TripLegStatus\":\"Not Started\",\"ConfirmedStatus\":\"N/A\",\"Delayed\":false,\"RequiresArrivalVerification\":false,\"Properties\":[]}"),
            ["TripAccommodations"] = ("TripAccommodationGUID", "TripAccommodationID",
                "{\"ItemID\":0,\"Status\":\"Not Started\",\"CheckedInDate\":null,\"CheckedOutDate\":null}"),
            ["TripActivities"] = ("TripActivityGUID", "TripActivityID", "{\"Status\":\"Not Started\"}"),
            ["TripVehicles"] = ("TripVehicleGUID", "TripVehicleID", "{\"ItemID\":0,\"Status\":\"Not Started\"}"),
        };

        private static User U(HttpContext c) => (User)c.Items["User"];

        private static string Q(HttpContext c, string key) => c.Request.Query[key].ToString();

        private static string Str(JsonNode n) => n is JsonValue v && v.TryGetValue(out string s) ? s : n?.ToString();

        private static JsonArray Clone(IEnumerable<JsonObject> items) => new JsonArray(items.Select(i => (JsonNode)i.DeepClone()).ToArray());

        /// <summary>
        /// The request body as a JSON object, whatever its content type; null when it is not one.
        /// </summary>
        private static async Task<JsonObject> Body(HttpContext c)
        {
            try
            {
                return await JsonNode.ParseAsync(c.Request.Body) as JsonObject;
            }
            catch (System.Text.Json.JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// A query date (yyyy-MM-dd or yyyy-MM-ddTHH:mm:ss) as UTC, or the fallback.
        /// </summary>
        private static DateTime Date(HttpContext c, string key, DateTime fallback) =>
            DateTime.TryParse(Q(c, key), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out DateTime d) ? d : fallback;

        public static void Map(WebApplication app, Store s)
        {
            Func<EndpointFilterInvocationContext, EndpointFilterDelegate, ValueTask<object>> signed =
                async (ctx, next) => s.Signed(ctx.HttpContext) ? await next(ctx) : Results.Unauthorized();
            app.MapGet("/countries/all", () =>
                s.S.Countries.Select(c => new { Name = c[2], IsoCode2 = c[0], IsoCode3 = c[1] })).AddEndpointFilter(signed);
            foreach (string v in new[] { "/v1.0", "/v1.1", "/v1.2" })
            {
                MapOpen(app.MapGroup(v), s);
                RouteGroupBuilder g = app.MapGroup(v).AddEndpointFilter(signed);
                MapReference(g, s);
                MapTraveller(g, s);
                MapTrips(g, s);
            }
        }

        /// <summary>
        /// Sign-in, sign-up and device registration: the calls made without a ticket.
        /// </summary>
        private static void MapOpen(RouteGroupBuilder g, Store s)
        {
            g.MapGet("/Authentication", (HttpContext c) =>
            {
                User u = s.Basic(c);
                return u == null ? Results.Unauthorized() : Results.Ok(new[] { new { ticket = s.Issue(u) } });
            });
            g.MapPost("/SignUp", async (HttpContext c) =>
            {
                JsonObject b = await Body(c);
                string email = Str(b?["EmailAddress"])?.Trim();
                if (string.IsNullOrEmpty(email))
                {
                    return Results.BadRequest();
                }
                lock (s)
                {
                    if (s.S.Users.Any(u => Store.Same(u.Email, email)) || s.Kept["SignUps"].Any(p => Store.Same(Str(p["EmailAddress"]), email)))
                    {
                        return Results.Conflict();
                    }
                    s.Kept["SignUps"].Add(b);
                    return Results.StatusCode(201);
                }
            });
            g.MapPost("/Users/{user}/Devices", async (HttpContext c, string user) =>
            {
                User u = s.Basic(c);
                if (u == null || !Store.Same(u.Username, user))
                {
                    return Results.Unauthorized();
                }
                JsonObject b = await Body(c) ?? new JsonObject();
                b["Username"] = u.Username;
                lock (s)
                {
                    s.Kept["Devices"].Add(b);
                }
                return Results.StatusCode(201);
            });
        }

        /// <summary>
        /// Reference data: airlines, states, travel and location types, locations, airports, flights,
        /// country profiles and alerts.
        /// </summary>
        private static void MapReference(RouteGroupBuilder g, Store s)
        {
            g.MapGet("/Data/Travel/Flight/Airlines", () =>
                s.S.Airlines.Select(a => new { IATACode = a[0], ICAOCode = a[1], Name = a[2] }));
            g.MapGet("/Data/Geography/States", () =>
                s.S.States.Select(a => new { CountryCode = a[0], StateCode = a[1], State = a[2] }));
            g.MapGet("/Data/Travel/TravelTypes", (HttpContext c) => s.S.TravelTypes.Select((n, i) =>
                new { TravelTypeID = i + 1, U(c).CustomerID, TravelTypeName = n, TravelTypeDescription = n }));
            g.MapGet("/Data/Locations/LocationTypes", () => s.LocationTypes.DeepClone());
            g.MapGet("/Locations/Search", (HttpContext c) =>
            {
                string text = Q(c, "Text").Trim(), type = Q(c, "LocationType").Trim();
                int typeId = type == "" ? 0 : s.TypeIds.GetValueOrDefault(type, -1);
                lock (s)
                {
                    return s.Locations.Select(l => (JsonObject)l["LocationDetails"].DeepClone())
                        .Where(d => (typeId == 0 || (int)d["LocationTypeID"] == typeId)
                            && ((Str(d["Place"]) ?? "").Contains(text, StringComparison.OrdinalIgnoreCase)
                                || (Str(d["City"]) ?? "").Contains(text, StringComparison.OrdinalIgnoreCase)))
                        .Select(d =>
                        {
                            d.Remove("LocationGUID");
                            d["FullName"] = d["Place"] + ", " + d["City"] + ", " + d["Country"];
                            return d;
                        }).ToList();
                }
            });
            g.MapGet("/Locations/{id:int}", (int id) =>
            {
                lock (s)
                {
                    return s.Location(id) is JsonObject l ? Results.Ok(l.DeepClone()) : Results.NotFound();
                }
            });
            g.MapPost("/Locations", async (HttpContext c) =>
            {
                JsonObject b = await Body(c);
                if (b?["LocationDetails"] is not JsonObject details)
                {
                    return Results.BadRequest();
                }
                lock (s)
                {
                    int id = s.Locations.Max(l => (int)l["LocationDetails"]["LocationID"]) + 1;
                    details["LocationID"] = id;
                    details["LocationGUID"] ??= Guid.NewGuid().ToString();
                    foreach (string list in new[] { "LocationTypeDetails", "Addresses", "Emails", "Webs", "Phones" })
                    {
                        b[list] ??= new JsonArray();
                    }
                    int n = 0;
                    foreach (JsonObject a in b["Addresses"].AsArray().OfType<JsonObject>())
                    {
                        a["LocationAddressID"] = id * 10 + n++;
                        a["LocationID"] = id;
                    }
                    foreach (JsonObject p in b["LocationTypeDetails"].AsArray().OfType<JsonObject>())
                    {
                        p["LocationTypePropertyValueID"] = id * 10 + n++;
                        p["LocationID"] = id;
                    }
                    s.Locations.Add(b);
                    return Results.Ok(b.DeepClone());
                }
            });
            g.MapGet("/Data/Travel/Flight/Airports/{code}", (string code) =>
            {
                lock (s)
                {
                    return s.Airports.TryGetValue(code, out int id) ? Results.Ok(s.Location(id).DeepClone()) : Results.NotFound();
                }
            });
            g.MapGet("/Data/Travel/Flight/Flights", (HttpContext c) =>
                DateTime.TryParseExact(Q(c, "Date"), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date)
                    ? Results.Ok(Flights.Find(s, date, Q(c, "FlightNumber"), Q(c, "AirlineCode")))
                    : Results.BadRequest());
            g.MapGet("/CountryProfiles", (HttpContext c) =>
            {
                string[] country = s.Country(Q(c, "CountryCode"));
                if (country == null)
                {
                    return Results.NotFound();
                }
                string[][] data = s.S.Profiles.GetValueOrDefault(country[1]) ?? new string[0][];
                return Results.Ok(new { CountryCode = country[1], Data = data.Select(d => new { Category = d[0], Content = d[1] }) });
            });
            g.MapGet("/Alerts/AlertsActive", (HttpContext c) => Alerts(s, c, null));
            g.MapGet("/Alerts/AlertsByCountry", (HttpContext c) => s.Country(Q(c, "CountryCode")) is string[] country
                ? Alerts(s, c, country[1]) : Results.Ok(new object[0]));
        }

        /// <summary>
        /// Alerts dated relative to the day the server started. The active list holds those whose period
        /// overlaps the dates; a country's list also those issued between them.
        /// </summary>
        private static IResult Alerts(Store s, HttpContext c, string iso3)
        {
            DateTime from = Date(c, "StartDate", DateTime.MinValue), to = Date(c, "EndDate", DateTime.MaxValue);
            if (to < from)
            {
                (from, to) = (to, from);
            }
            return Results.Ok(s.S.Alerts
                .Select(a => (a, Issued: s.Today.AddDays(a.Issued).AddHours(9), Start: s.Today.AddDays(a.Start), End: s.Today.AddDays(a.End + 1).AddSeconds(-1)))
                .Where(x => iso3 == null ? x.Start <= to && x.End >= from
                    : x.a.Country == iso3 && ((x.Start <= to && x.End >= from) || (x.Issued >= from && x.Issued <= to)))
                .Select(x => new
                {
                    VMAlertID = x.a.Id, x.a.Source, x.a.Headline, ShortVersion = x.a.Short, LongVersion = x.a.Long, x.a.Severity,
                    x.a.Link, PeriodStart = x.Start, PeriodEnd = x.End, AlertDateTime = x.Issued, x.a.LocationType,
                    x.a.Country, x.a.State, x.a.City, Latitude = x.a.Lat, Longitude = x.a.Lon,
                }));
        }

        /// <summary>
        /// The signed-in traveller: its record, settings, subscription, home country, documents and check-ins.
        /// </summary>
        private static void MapTraveller(RouteGroupBuilder g, Store s)
        {
            g.MapGet("/Users/{user}/Traveller", (HttpContext c, string user) => Store.Same(U(c).Username, user)
                ? Results.Ok(new[] { new { U(c).CustomerID, U(c).CustomerGUID, U(c).TravellerID, U(c).TravellerGUID, U(c).Reference, U(c).Name } })
                : Results.StatusCode(403));
            g.MapGet("/Settings/Apps/{app}", (HttpContext c) =>
                Clone(s.S.AppSettings.Where(a => (int)a["CustomerID"] == U(c).CustomerID)));
            RouteGroupBuilder t = g.MapGroup("/Travellers/{traveller}").AddEndpointFilter(async (ctx, next) =>
                Store.Same((string)ctx.HttpContext.Request.RouteValues["traveller"], U(ctx.HttpContext).TravellerGUID)
                    ? await next(ctx) : Results.StatusCode(403));
            t.MapGet("/Settings", (HttpContext c) =>
                new[] { new { U(c).TravellerGUID, s.S.TravelTrackingType } });
            t.MapGet("/Subscription", (HttpContext c) =>
            {
                lock (s)
                {
                    return s.Subscription(U(c).TravellerGUID);
                }
            });
            t.MapPost("/HomeCountries", (HttpContext c, string traveller) => Keep(s, c, "HomeCountries", b =>
                s.Country(Str(b["CountryCode"])) != null));
            t.MapPost("/GenericDocument/{document}", (HttpContext c, string document) => Keep(s, c, "Documents", b =>
            {
                b["DocumentGUID"] = document;
                return true;
            }));
            g.MapPost("/Devices/{device}/CheckIns", (HttpContext c, string device) => Keep(s, c, "CheckIns", b =>
            {
                b["DeviceID"] = device;
                return true;
            }));
        }

        /// <summary>
        /// Keeps a posted body under the given name, stamped with its traveller, when it is valid: 201, else 400.
        /// </summary>
        private static async Task<IResult> Keep(Store s, HttpContext c, string what, Func<JsonObject, bool> valid)
        {
            JsonObject b = await Body(c);
            if (b == null || !valid(b))
            {
                return Results.BadRequest();
            }
            b["TravellerGUID"] = U(c).TravellerGUID;
            lock (s)
            {
                s.Kept[what].Add(b);
            }
            return Results.StatusCode(201);
        }

        /// <summary>
        /// Trips and their legs, stays, activities and vehicles, kept per traveller as posted.
        /// </summary>
        private static void MapTrips(RouteGroupBuilder g, Store s)
        {
            g.MapGet("/Trips", (HttpContext c) =>
            {
                string traveller = Q(c, "TravellerGUID"), status = Q(c, "Status");
                if (traveller != "" && !Store.Same(traveller, U(c).TravellerGUID))
                {
                    return Results.StatusCode(403);
                }
                DateTime since = Date(c, "Date", DateTime.MinValue);
                bool updated = Store.Same(Q(c, "Action"), "Updated");
                lock (s)
                {
                    return Results.Ok(Clone(s.Trips.Where(t => t.Owner == U(c).TravellerGUID && (updated ? t.Changed >= since
                        : Str(t.Json["TripStatus"]) != "Deleted" && (status == "" || Str(t.Json["TripStatus"]) == status))).Select(t => t.Json)));
                }
            });
            g.MapPost("/Trips", async (HttpContext c) =>
            {
                JsonObject b = await Body(c);
                string guid = Str(b?["TripGUID"]);
                if (string.IsNullOrEmpty(guid))
                {
                    return Results.BadRequest();
                }
                lock (s)
                {
                    Item trip = OpenTrip(s, c, guid);
                    if (trip == null)
                    {
                        return Results.StatusCode(403);
                    }
                    if (Str(trip.Json["TripStatus"]) is "Deleted")
                    {
                        trip.Json["TripStatus"] = "Not Started";
                    }
                    trip.Json["TripName"] = Str(b["TripName"]);
                    trip.Json["TripDescription"] = Str(b["TripDescription"]);
                    trip.Json["Archived"] = false;
                    trip.Json["SyncStatus"] = "Synced";
                    trip.Changed = DateTime.UtcNow;
                    return Results.Ok(trip.Json.DeepClone());
                }
            });
            g.MapDelete("/Trips/{trip}", (HttpContext c, string trip) =>
            {
                lock (s)
                {
                    Item t = Trip(s, c, trip);
                    if (t == null)
                    {
                        return Results.NotFound();
                    }
                    t.Json["TripStatus"] = "Deleted";
                    t.Changed = DateTime.UtcNow;
                    foreach (List<Item> items in s.Items.Values)
                    {
                        items.RemoveAll(i => i.Trip == trip);
                    }
                    return Results.Ok();
                }
            });
            foreach (var (kind, k) in Kinds)
            {
                string path = "/Trips/{trip}/" + kind;
                g.MapGet(path, (HttpContext c, string trip) =>
                {
                    lock (s)
                    {
                        return Trip(s, c, trip) == null ? Results.NotFound()
                            : Results.Ok(Clone(s.Items[kind].Where(i => i.Trip == trip).Select(i => i.Json)));
                    }
                });
                g.MapPost(path, async (HttpContext c, string trip) =>
                {
                    JsonObject b = await Body(c);
                    string guid = Str(b?[k.Guid]);
                    if (string.IsNullOrEmpty(guid))
                    {
                        return Results.BadRequest();
                    }
                    lock (s)
                    {
                        // The app uploads a trip's parts before the trip itself.
                        Item t = OpenTrip(s, c, trip);
                        if (t == null)
                        {
                            return Results.StatusCode(403);
                        }
                        Item item = s.Items[kind].Find(i => i.Guid == guid);
                        if (item == null)
                        {
                            item = new Item { Owner = t.Owner, Guid = guid, Json = (JsonObject)JsonNode.Parse(k.Defaults) };
                            item.Json[k.Id] = s.NextId();
                            item.Json[k.Guid] = guid;
                            s.Items[kind].Add(item);
                        }
                        item.Trip = trip;
                        item.Json["TripID"] = t.Json["TripID"].DeepClone();
                        item.Json["TripGUID"] = trip;
                        foreach (var (key, value) in b.Where(p => p.Key is not ("TravellerGUID" or "TripGUID")).ToList())
                        {
                            item.Json[key] = value?.DeepClone();
                        }
                        if (kind == "TripAccommodations")
                        {
                            int location = (int?)item.Json["LocationID"] ?? 0;
                            item.Json.Remove("LocationID");
                            item.Json["Location"] = s.Location(location)?.DeepClone()
                                ?? new JsonObject { ["LocationDetails"] = new JsonObject { ["LocationID"] = location } };
                        }
                        item.Json["ModifiedBy"] = U(c).TravellerID;
                        item.Json["LastModified"] = DateTime.UtcNow;
                        t.Changed = DateTime.UtcNow;
                        return Results.Ok(new JsonArray(item.Json.DeepClone()));
                    }
                });
                g.MapDelete(path + "/{guid}", (HttpContext c, string trip, string guid) =>
                {
                    lock (s)
                    {
                        Item t = Trip(s, c, trip);
                        if (t == null || s.Items[kind].RemoveAll(i => i.Trip == trip && i.Guid == guid) == 0)
                        {
                            return Results.NotFound();
                        }
                        t.Changed = DateTime.UtcNow;
                        return Results.Ok();
                    }
                });
                g.MapPut(path + "/{guid}/Action", (HttpContext c, string trip, string guid) =>
                {
                    lock (s)
                    {
                        Item t = Trip(s, c, trip), item = s.Items[kind].Find(i => i.Trip == trip && i.Guid == guid);
                        if (t == null || item == null)
                        {
                            return Results.NotFound();
                        }
                        (string field, JsonNode value) = (kind, Q(c, "Action")) switch
                        {
                            ("TripLegs", "Confirm") => ("ConfirmedStatus", (JsonNode)"Confirmed"),
                            ("TripLegs", "Deviate") => ("ConfirmedStatus", (JsonNode)"Deviation"),
                            ("TripLegs", "Arrive") => ("TripLegStatus", (JsonNode)"Arrived"),
                            ("TripAccommodations", "CheckIn") => ("CheckedInDate", (JsonNode)DateTime.UtcNow),
                            ("TripAccommodations", "CheckOut") => ("CheckedOutDate", (JsonNode)DateTime.UtcNow),
                            _ => (null, null),
                        };
                        if (field == null)
                        {
                            return Results.BadRequest();
                        }
                        item.Json[field] = value;
                        if (kind == "TripAccommodations")
                        {
                            item.Json["Status"] = field == "CheckedInDate" ? "In Progress" : "Completed";
                        }
                        t.Json["TripStatus"] = "In Progress";
                        item.Json["LastModified"] = t.Changed = DateTime.UtcNow;
                        return Results.Ok();
                    }
                });
            }
        }

        /// <summary>
        /// The signed-in traveller's trip with that GUID, opened when the service has none yet; null when it is
        /// another traveller's.
        /// </summary>
        private static Item OpenTrip(Store s, HttpContext c, string guid)
        {
            Item trip = s.Trips.Find(t => t.Guid == guid);
            if (trip == null)
            {
                trip = new Item { Owner = U(c).TravellerGUID, Guid = guid };
                trip.Json = new JsonObject { ["TripID"] = s.NextId(), ["TripGUID"] = guid, ["TripStatus"] = "Not Started" };
                s.Trips.Add(trip);
            }
            return trip.Owner == U(c).TravellerGUID ? trip : null;
        }

        /// <summary>
        /// The signed-in traveller's trip with that GUID, unless deleted; null otherwise.
        /// </summary>
        private static Item Trip(Store s, HttpContext c, string guid) =>
            s.Trips.Find(t => t.Guid == guid && t.Owner == U(c).TravellerGUID && Str(t.Json["TripStatus"]) != "Deleted");
    }
}
