/*
 * Downloads one country's profile over HTTP, parses the JSON and replaces the locally stored
 * profile for that country with a fresh one plus its category rows. FetchCountryProfilesAsync
 * reads the server and token from the DataHolder singleton's Preferences, does a blocking GET with
 * one re-authentication retry on a 401, and passes the parsed object to ProcessCountryProfileJSON.
 * That method deletes any stored profile with the same code, saves the new one, and then saves
 * data rows that carry its ID, running each row's text through CleanContent. The other static
 * helpers turn a stored row into display pieces: a first sentence, a heading, and an integer
 * chosen by category.
 */
namespace com.welvelor.voyage
{
    using System;
    using System.Net.Http;
    using System.Text;
    using Com.WelveLor;
    using data;
    using JSON;
    using Newtonsoft.Json;

    public class CountryProfileProcessor
    {
        /// <summary>
        /// Runs synchronously despite its name: every network step is waited on with .Result, so
        /// the calling thread blocks for up to the 60-second timeout per attempt, and there can be
        /// two attempts. It throws a plain Exception when the profile cannot be fetched; on success
        /// the local store is rewritten through ProcessCountryProfileJSON.
        /// </summary>
        public static void FetchCountryProfilesAsync(com.welvelor.data.Country country)
        {
            string JSONString = "";

            DataHolder dh = DataHolder.getInstance();

            HttpClient client = null;
            HttpResponseMessage response = null;
            HttpRequestMessage request = null;

            // Server is used as the host part of the URL and token as the Authorization header;
            // both come from stored preferences, with null as the fallback when a key is missing.
            string Server = dh.Preferences.GetString("Server", null);
            string TravellerGUID = dh.Preferences.GetString("TravellerGUID", null);
            string CustomerGUID = dh.Preferences.GetString("CustomerGUID", null);

            string token = dh.Preferences.GetString("token", null);

            DateTime tomorrow = DateTime.UtcNow.Date.AddDays(1);
            DateTime yesterday = DateTime.UtcNow.Date.AddDays(-1);

            client = new HttpClient();
            // TimeSpan(0, 0, 60) is hours, minutes, seconds, so each request may wait 60 seconds
            // before the client gives up.
            client.Timeout = new TimeSpan(0, 0, 60);
            string requestURL;
            requestURL = "https://" + Server + "/v1.1/CountryProfiles?CountryCode=" + country.ISOCode3;

            request = new HttpRequestMessage(HttpMethod.Get, requestURL);
            // The token is sent as the whole header value, with no scheme word added in front of
            // it.
            request.Headers.Add("Authorization", token);

            // Blocks on the async send; a timeout or network failure surfaces here as an exception
            // rather than as a status code.
            response = client.SendAsync(request).Result;

            if (response.IsSuccessStatusCode)
            {
                JSONString = response.Content.ReadAsStringAsync().Result;
            }
            else
            {
                // Only a 401 earns a retry; every other failing status throws at once below.
                if (((int)response.StatusCode) == 401)
                {
                    // Gets a new token, which is then used for the single retry below.
                    token = PreLoader.Authenticate();

                    // A fresh request object is needed because HttpClient will not send the same
                    // HttpRequestMessage twice; the URL is rebuilt the same way as before.
                    client = new HttpClient();
                    client.Timeout = new TimeSpan(0, 0, 60);

                    requestURL = "https://" + Server + "/v1.1/CountryProfiles?CountryCode=" + country.ISOCode3;

                    request = new HttpRequestMessage(HttpMethod.Get, requestURL);
                    request.Headers.Add("Authorization", token);

                    response = client.SendAsync(request).Result;

                    // There is only one retry: if the call made with the new token also fails,
                    // whatever its status, the fetch is abandoned.
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new Exception("Cannot retrieve country profile");
                    }
                    else
                    {
                        JSONString = response.Content.ReadAsStringAsync().Result;
                    }
                }
                else
                {
                    throw new Exception("Cannot retrieve country profile");
                }
            }

            // JSONString is only reached after a successful read, so it holds the response body
            // here. The deserialized object must have a CountryCode and a Data collection for the
            // next step.
            CountryProfileJSON JSONCountryProfile = JsonConvert.DeserializeObject<CountryProfileJSON>(JSONString);

            ProcessCountryProfileJSON(JSONCountryProfile);
        }

        /// <summary>
        /// Rebuilds the stored profile from scratch instead of merging it. The order is delete the
        /// old profile, save the new one, then save the rows, because each row takes
        /// pcp.CountryProfileID as it stands after that save.
        /// </summary>
        private static void ProcessCountryProfileJSON (CountryProfileJSON JSONCountryProfile)
        {
            CountryProfile pcp = new CountryProfile();

            DataHolder dh = DataHolder.getInstance();

            pcp.CountryCode     = JSONCountryProfile.CountryCode;
            // The profile is stamped with the time it was processed, in UTC, not with any date
            // from the response.
            pcp.ProfileDate     = DateTime.UtcNow;

            // Looks the profile up by country code, so at most one profile per code is kept
            // through this path.
            CountryProfile existing = OrmCountryProfile.Get(pcp.CountryCode);

            if (existing != null)
            {
                OrmCountryProfile.Delete(existing);
            }

            OrmCountryProfile.Save(pcp);

            // Two rows are written before the downloaded ones: "Summary" and "Alerts", whose
            // values are built from the code, e.g. "Summary for FRA" and "Alerts for FRA".
            CountryProfileData cpd = null;
            cpd                    = new CountryProfileData();
            cpd.CountryProfileID = pcp.CountryProfileID;
            cpd.Category = "Summary";
            cpd.Value = "Summary for " + pcp.CountryCode;
            OrmCountryProfileData.Save(cpd);

            cpd                    = new CountryProfileData();
            cpd.CountryProfileID = pcp.CountryProfileID;
            cpd.Category = "Alerts";
            cpd.Value = "Alerts for " + pcp.CountryCode;
            OrmCountryProfileData.Save(cpd);

            // Adds one row per element in the order Data lists them; if Data is null the loop
            // throws, after the profile and the two built rows have already been saved.
            foreach (CountryProfileJSONData elm in JSONCountryProfile.Data)
            {
                cpd                    = new CountryProfileData();
                cpd.CountryProfileID = pcp.CountryProfileID;
                cpd.Category = elm.Category;
                // Content is cleaned before storing, so stored values already hold real quotes and
                // line breaks.
                cpd.Value = CleanContent(elm.Content);

                OrmCountryProfileData.Save(cpd);
            }
        }

        /// <summary>
        /// Throws on null content. The verbatim literal @"\""" is a backslash followed by a quote,
        /// so escaped quotes become plain ones, and each tilde becomes a CRLF line break. For
        /// example, say \"hi\"~bye becomes say "hi", a line break, then bye.
        /// </summary>
        public static string CleanContent (string content)
        {
            content = content.Replace(@"\""", "\"");
            content = content.Replace("~", "\r\n");

            return content;
        }

        /// <summary>
        /// Returns the text up to and including its first period. For "Hi there. More." the index
        /// is 8, so Substring(0, 9) gives "Hi there.". With no period, IndexOf gives -1 and
        /// Substring(0, 0) returns an empty string; null text throws.
        /// </summary>
        public static string FirstSentence (string text)
        {
            int index = text.IndexOf('.');
            string first = text.Substring(0, index + 1);

            return first;
        }

        /// <summary>
        /// Turns a row's category into the heading to show. Several source names share one heading,
        /// e.g. "Food And Beverage" and "Food" both give "Food", and "General" gives "Security".
        /// </summary>
        public static string GetCategoryHeader (CountryProfileData data)
        {
            string result = "";
            string category = data.Category;

            // The string switch compares ordinally and is case sensitive, so only exact spellings
            // match. Any other text, and a null category, falls to the default "General".
            switch (category)
            {
                case "Alerts": result = "Alerts";
                    break;
                case "Banking Hours": result = "Banking Hours";
                    break;
                case "Beverages": result = "Beverages";
                    break;
                case "Business Hours": result = "Business Hours";
                    break;
                case "Calling": result = "Calling";
                    break;
                case "Capital": result = "Capital";
                    break;
                case "Characteristics": result = "About";
                    break;
                case "Climate": result = "Climate";
                    break;
                case "Cruising": result = "Cruising";
                    break;
                case "Currency": result = "Currency";
                    break;
                case "Customs Import: Duty Free Import": result = "Customs";
                    break;
                case "Dialing Prefix": result = "Dialing Prefix";
                    break;
                case "Driving": result = "Driving";
                    break;
                case "Driving And Regulations": result = "Driving";
                    break;
                case "Economy": result = "Economy";
                    break;
                case "Electricity": result = "Electricity";
                    break;
                case "Emergency Services": result = "Emergency Services";
                    break;
                case "Embassies/consulates": result = "Consular";
                    break;
                case "Entry Requirements": result = "Entry";
                    break;
                case "Food And Beverage": result = "Food";
                    break;
                case "Food": result = "Food";
                    break;
                case "General Security And Caution Advice": result = "Security";
                    break;
                case "General":  result = "Security";
                    break;
                case "Security":  result = "Security";
                    break;
                case "Government": result = "Government";
                    break;
                case "Health & Medical Requirements & Guidelines": result = "Medical";
                    break;
                case "Health & Medical": result = "Medical";
                    break;
                case "Insurance": result = "Insurance";
                    break;
                case "Language(s)": result = "Languages";
                    break;
                case "Languages": result = "Languages";
                    break;
                case "Local Contact": result = "Contact";
                    break;
                case "Local Laws Customs And Restrictions": result = "Laws";
                    break;
                case "Major Airports": result = "Airports";
                    break;
                case "Major Cities": result = "Major Cities";
                    break;
                case "News Sources": result = "Sources";
                    break;
                case "National Borders": result = "Borders";
                    break;
                case "Office Hours": result = "Office Hours";
                    break;
                case "Population": result = "Population";
                    break;
                case "Public Holidays": result = "Holidays";
                    break;
                case "Re-entry": result = "Re-Entry";
                    break;
                case "Religion": result = "Religion";
                    break;
                case "Religions": result = "Religion";
                    break;
                case "Size": result = "Size";
                    break;
                case "Shopping": result = "Shopping";
                    break;
                case "Shopping Hours": result = "Shopping Hours";
                    break;
                case "Special": result = "Special";
                    break;
                case "Special Events": result = "Special Events";
                    break;
                case "Threat Level": result = "Threat Level";
                    break;
                case "Risk Level": result = "Risk Rating";
                    break;
                case "Tipping": result = "Tipping";
                    break;
                case "Timezone(s)": result = "Timezone(s)";
                    break;
                case "Travel": result = "Travel";
                    break;
                case "Useful Links": result = "Links";
                    break;
                case "Warning": result = "Warnings";
                    break;
                default: result = "General";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Maps a row's category to one of a fixed set of integers, following the same category
        /// list as GetCategoryHeader. Several categories share a value, e.g. the hour-style
        /// categories, and "Alerts" shares one with "Warning".
        /// </summary>
        public static int GetCategoryIcon (Android.Views.View view, CountryProfileData data)
        {
            int result;
            string category = data.Category;

            switch (category)
            {
                case "Alerts": result = 2131099887; 
                    break;
                case "Banking Hours": result = 2131099796; 
                    break;
                case "Beverages": result = 2131099775; 
                    break;
                case "Business Hours": result = 2131099796; 
                    break;
                case "Calling": result = 2131099742; 
                    break;
                case "Capital": result = 2131099743; 
                    break;
                case "Characteristics": result = 2131099786; 
                    break;
                case "Climate": result = 2131099747; 
                    break;
                case "Cruising": result = 2131099770; 
                    break;
                case "Currency": result = 2131099771; 
                    break;
                case "Customs Import: Duty Free Import": result = 2131099772; 
                    break;
                case "Dialing Prefix": result = 2131099742; 
                    break;
                case "Driving": result = 2131099776; 
                    break;
                case "Driving And Regulations": result = 2131099776; 
                    break;
                case "Economy": result = 2131099777; 
                    break;
                case "Electricity": result = 2131099779; 
                    break;
                // Both spellings, with and without spaces around the slash, give the same value.
                // Likewise "Warning" and "Warnings" share a value below.
                case "Embassies / consulates":
                case "Embassies/consulates": result = 2131099780; 
                    break;
                case "Emergency Services": result = 2131099742; 
                    break;
                case "Entry Requirements": result = 2131099781; 
                    break;
                case "Food And Beverage": result = 2131099784; 
                    break;
                case "Food": result = 2131099784; 
                    break;
                case "General Security And Caution Advice": result = 2131099857; 
                    break;
                case "General":  result = 2131099857; 
                    break;
                case "Security":  result = 2131099857; 
                    break;
                case "Government": result = 2131099789; 
                    break;
                case "Health & Medical Requirements & Guidelines": result = 2131099826; 
                    break;
                case "Health & Medical": result = 2131099826; 
                    break;
                case "Insurance": result = 2131099818; 
                    break;
                case "Language(s)": result = 2131099819; 
                    break;
                case "Languages": result = 2131099819; 
                    break;
                case "Local Contact": result = 2131099768; 
                    break;
                case "Local Laws Customs And Restrictions": result = 2131099820; 
                    break;
                case "Major Airports": result = 2131099734; 
                    break;
                case "Major Cities": result = 2131099743; 
                    break;
                case "News Sources": result = 2131099822; 
                    break;
                case "National Borders": result = 2131099786; 
                    break;
                case "Office Hours": result = 2131099796; 
                    break;
                case "Population": result = 2131099850; 
                    break;
                case "Public Holidays": result = 2131099793; 
                    break;
                case "Re-entry": result = 2131099781; 
                    break;
                case "Religion": result = 2131099856; 
                    break;
                case "Religions": result = 2131099856; 
                    break;
                case "Shopping": result = 2131099861; 
                    break;
                case "Shopping Hours": result = 2131099796; 
                    break;
                case "Size": result = 2131099863; 
                    break;
                case "Special": result = 2131099866; 
                    break;
                case "Special Events": result = 2131099867; 
                    break;
                case "Timezone(s)": result = 2131099796; 
                    break;
                case "Threat Level": result = 2131099870;
                    break;
                case "Risk Level": result = 2131099870; 
                    break;
                case "Tipping": result = 2131099872; 
                    break;
                case "Useful Links": result = 2131099822; 
                    break;
                case "Warning":
                case "Warnings": result = 2131099887; 
                    break;
                // Categories that match no case, including a null one, all get this one value, so
                // the method always returns a number and never throws for an unknown category.
                default: result = 2131099774; 
                    break;
            }

            return result;
        }
    }
}
