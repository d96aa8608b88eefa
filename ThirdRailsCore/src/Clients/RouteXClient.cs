/*
 * Sends one activity request as a JSON POST to the URL fixed at construction and returns the
 * response body deserialized into RouteXActivityResponse. Each call creates its own HttpClient and
 * disposes it afterwards.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ThirdRailsCore.Models;

namespace ThirdRailsCore.Clients
{
    public class RouteXClient
    {
        private readonly string _apiUrl;

        public RouteXClient(string apiUrl)
        {
            _apiUrl = apiUrl;
        }

        public async Task<RouteXActivityResponse> PostActivityAsync(RouteXActivityRequest request)
        {
            using (var client = new HttpClient())
            {
                var jsonContent = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(_apiUrl, jsonContent);
                // A non-success status throws HttpRequestException here, so the caller gets an
                // exception instead of a response object.
                response.EnsureSuccessStatusCode();

                var responseBody = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<RouteXActivityResponse>(responseBody);
            }
        }
    }

}
