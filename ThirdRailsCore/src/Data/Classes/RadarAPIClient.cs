/*
 * Sends JSON requests to a base URL with an APIKey header and reports only success or failure as a
 * bool. Each public verb method forwards to SendRequestAsync, which builds the URL, attaches the
 * header and optional body, and sends through one HttpClient kept for the instance's lifetime.
 * Response bodies are never read, so GetDataAsync tells only whether the GET succeeded.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace ThirdRailsCore.Data.Classes
{

    public class RadarAPIClient
    {
        private readonly string _baseUrl;
        private readonly string _apiKey;
        private readonly HttpClient _httpClient;

        public RadarAPIClient(string baseUrl, string apiKey)
        {
            // This trims the trailing slash, and SendRequestAsync trims the endpoint's leading
            // slash, so exactly one slash joins them: "base/" plus "/api/x" gives "base/api/x".
            _baseUrl = baseUrl.TrimEnd('/');
            _apiKey = apiKey;
            _httpClient = new HttpClient();
        }

        private static readonly HttpMethod Patch = new HttpMethod("PATCH");

        private async Task<bool> SendRequestAsync(string endpoint, HttpMethod method, object content = null)
        {
            string url = $"{_baseUrl}/{endpoint.TrimStart('/')}";

            var request = new HttpRequestMessage(method, url);
            request.Headers.Add("APIKey", _apiKey);

            // A null content sends the request with no body at all.
            if (content != null)
            {
                string json = JsonConvert.SerializeObject(content);
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            }

            // Only HttpRequestException becomes false after logging to the console;
            // EnsureSuccessStatusCode raises it for a non-success status. Other exceptions, such
            // as a cancelled or timed-out send, reach the caller.
            try
            {
                var response = await _httpClient.SendAsync(request);
                response.EnsureSuccessStatusCode();

                return true;
            }
            catch (HttpRequestException ex)
            {
                Console.WriteLine("Request error: " + ex.Message);
                return false;
            }
            finally
            {
                request.Dispose();
            }
        }

        public async Task<bool> GetDataAsync(string endpoint)
        {
            return await SendRequestAsync(endpoint, HttpMethod.Get);
        }

        public async Task<bool> PostAsync(string endpoint, object content)
        {
            return await SendRequestAsync(endpoint, HttpMethod.Post, content);
        }

        public async Task<bool> PutAsync(string endpoint, object content)
        {
            return await SendRequestAsync(endpoint, HttpMethod.Put, content);
        }

        public async Task<bool> PatchAsync(string endpoint, object content)
        {
            return await SendRequestAsync(endpoint, Patch, content);
        }

        /// <summary>
        /// Goes out with the POST verb and the content as a JSON body; the result is true only for
        /// a success status.
        /// </summary>
        public async Task<bool> DeleteAsync(string endpoint, object content)
        {
            return await SendRequestAsync(endpoint, HttpMethod.Post, content);
        }
    }

}
