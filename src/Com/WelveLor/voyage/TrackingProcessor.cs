using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;

namespace com.welvelor.voyage
{
    /// <summary>
    /// Registers the device with the service for tracking.
    /// </summary>
    public class TrackingProcessor
    {
        /// <summary>
        /// Registers the device under the given user with Basic credentials, before they are stored
        /// in preferences. Wrong credentials (401) or any other failure throw.
        /// </summary>
        public static void Register(string userName, string password, string deviceId, string server)
        {
            HttpClient httpClient = new HttpClient();
            httpClient.Timeout = new TimeSpan(0, 0, 30);
            byte[] bytes = Encoding.ASCII.GetBytes(userName + ":" + password);
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(bytes));
            string json = JsonConvert.SerializeObject(new { DeviceID = deviceId });
            HttpResponseMessage response = httpClient.PostAsync("https://" + server + "/v1.0/Users/" + userName + "/Devices", new StringContent(json, Encoding.UTF8, "application/json")).Result;
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception("Cannot register device");
            }
        }
    }
}
