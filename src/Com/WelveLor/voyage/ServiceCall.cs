using System;
using System.Net;
using System.Net.Http;
using System.Text;
using Com.WelveLor;

namespace com.welvelor.voyage
{
    /// <summary>
    /// One call to the travel service as the processors make it: the stored ticket as the bare
    /// Authorization header and, on 401, one sign-in and a second try. Blocks on .Result.
    /// </summary>
    public class ServiceCall
    {
        /// <summary>
        /// The reply body of a successful call; any other outcome throws with the given message.
        /// </summary>
        public static string Read(HttpMethod method, string path, string json, string failure)
        {
            HttpResponseMessage response = Send(method, path, json);
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception(failure);
            }
            return response.Content.ReadAsStringAsync().Result;
        }

        public static HttpResponseMessage Send(HttpMethod method, string path, string json)
        {
            HttpResponseMessage response = Send(method, path, json, DataHolder.getInstance().Preferences.GetString("token", null));
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // A request message cannot be sent twice, so the retry builds a new one.
                response = Send(method, path, json, PreLoader.Authenticate());
            }
            return response;
        }

        /// <summary>
        /// One request with that ticket, or none; a device not yet registered has no Server
        /// preference, so the configured service is used.
        /// </summary>
        public static HttpResponseMessage Send(HttpMethod method, string path, string json, string token)
        {
            HttpClient httpClient = new HttpClient();
            httpClient.Timeout = new TimeSpan(0, 0, 20);
            string server = DataHolder.getInstance().Preferences.GetString("Server", ConfigurationSettings.API_URL);
            HttpRequestMessage request = new HttpRequestMessage(method, "https://" + server + path);
            if (token != null)
            {
                request.Headers.Add("Authorization", token);
            }
            if (json != null)
            {
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            }
            return httpClient.SendAsync(request).Result;
        }
    }
}
