using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TSWData.Services
{
    /// <summary>
    /// Client of the simulator's local HTTP interface. Every request carries the user's key in the
    /// DTGCommKey header.
    /// </summary>
    public class TSWDataService
    {
        private static readonly HttpMethod Patch = new HttpMethod("PATCH");

        /// <summary>
        /// Short, so that a simulator that stops answering doesn't hold up a live drive.
        /// </summary>
        private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(2);

        private readonly HttpClient _httpClient;
        private readonly Dictionary<string, string> _patchCache = new Dictionary<string, string>();

        public TSWDataService(string baseUrl, string commKey)
        {
            _httpClient = new HttpClient { BaseAddress = new Uri(baseUrl.TrimEnd('/') + "/") };
            _httpClient.DefaultRequestHeaders.Add("DTGCommKey", commKey);
        }

        /// <summary>
        /// Raised with the endpoint's name, such as "WeatherManager.Temperature", when a PATCH gets
        /// no answer in time.
        /// </summary>
        public event Action<string> WeatherPatchTimedOut;

        /// <summary>
        /// Forgets the values sent so far, so the next write sends every value.
        /// </summary>
        public void ResetPatchCache()
        {
            lock (_patchCache)
            {
                _patchCache.Clear();
            }
        }

        /// <summary>
        /// Null when the simulator doesn't answer, or answers without a time.
        /// </summary>
        public async Task<TimeOfDay> GetScenarioTimeOfDayAsync()
        {
            try
            {
                using (var timeout = new CancellationTokenSource(RequestTimeout))
                using (HttpResponseMessage response = await _httpClient.GetAsync("get/TimeOfDay.Data", timeout.Token))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return null;
                    }

                    // The time is kept as the simulator wrote it, not parsed into a local date format.
                    var settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
                    JToken localTime = JsonConvert.DeserializeObject<JObject>(await response.Content.ReadAsStringAsync(), settings)["Values"]?["LocalTimeISO8601"];
                    return localTime == null ? null : new TimeOfDay { LocalTimeISO8601 = localTime.ToString() };
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Sends each value with its own PATCH, leaving out values equal to the last one sent.
        /// Stops at the first PATCH that fails or times out and returns false.
        /// </summary>
        public async Task<bool> ApplyWeatherAsync(double temperature, double cloudiness, double precipitation, double wetness, double groundSnow, double piledSnow, double fogDensity)
        {
            return await PatchWeatherValueAsync("Temperature", temperature)
                && await PatchWeatherValueAsync("Cloudiness", cloudiness)
                && await PatchWeatherValueAsync("Precipitation", precipitation)
                && await PatchWeatherValueAsync("Wetness", wetness)
                && await PatchWeatherValueAsync("GroundSnow", groundSnow)
                && await PatchWeatherValueAsync("PiledSnow", piledSnow)
                && await PatchWeatherValueAsync("FogDensity", fogDensity);
        }

        private async Task<bool> PatchWeatherValueAsync(string name, double value)
        {
            string endpoint = "WeatherManager." + name;
            string text = value.ToString("R", CultureInfo.InvariantCulture);
            lock (_patchCache)
            {
                string sent;
                if (_patchCache.TryGetValue(endpoint, out sent) && sent == text)
                {
                    return true;
                }
            }

            try
            {
                using (var timeout = new CancellationTokenSource(RequestTimeout))
                using (var request = new HttpRequestMessage(Patch, "set/" + endpoint + "?Value=" + text))
                using (HttpResponseMessage response = await _httpClient.SendAsync(request, timeout.Token))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return false;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                WeatherPatchTimedOut?.Invoke(endpoint);
                return false;
            }
            catch (HttpRequestException)
            {
                return false;
            }

            lock (_patchCache)
            {
                _patchCache[endpoint] = text;
            }

            return true;
        }
    }
}
