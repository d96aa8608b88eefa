using System;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using ThirdRailsCore.Classes;

public class GeoCoderService
{
    /// <summary>
    /// Nominatim search and reverse endpoints are both appended to this base, so it must keep its
    /// trailing slash.
    /// </summary>
    private readonly string _baseUrl = "https://nominatim.openstreetmap.org/";
    private readonly HttpClient _httpClient;

    public GeoCoderService()
    {
        _httpClient = new HttpClient();
        // Nominatim usage policy requires an identifying User-Agent; requests without one may be
        // refused.
        _httpClient.DefaultRequestHeaders.Add("User-Agent", "YourApp/1.0 (your-email@example.com)");
    }

    /// <summary>
    /// Uses another Nominatim server, such as one on this machine; the base keeps its trailing slash.
    /// </summary>
    public GeoCoderService(string baseUrl) : this()
    {
        _baseUrl = baseUrl;
    }

    /// <summary>
    /// Returns null when neither the station-qualified query nor the plain name gives a result;
    /// parse failures throw instead.
    /// </summary>
    public async Task<Location> FindStationAsync( string destination)
    {
        string query = $"{destination} railway:station";

        // Attempt 1: Try to find a station with the name and the term "railway:station"
        var location = await SearchLocationAsync(query);

        // If no station is found, attempt 2: Search just by the destination name.
        if (location == null)
        {
            System.Console.WriteLine("No station found. Trying to search with destination name only...");
            // Fallback search can return any place with that name, not necessarily a station.
            location = await SearchLocationAsync(destination);
        }

        return location;
    }

    private async Task<Location> SearchLocationAsync(string query)
    {
        // The query is escaped so spaces and the colon in "railway:station" survive in the URL.
        string url = $"{_baseUrl}search" +
                     $"?q={Uri.EscapeDataString(query)}" +
                     "&format=json" +
                     "&limit=1";  // Limit the result to 1 for simplicity.

        string response = await _httpClient.GetStringAsync(url);

        // Nominatim answers "[]" when nothing matches; that case yields null rather than a parse
        // exception.
        if (!string.IsNullOrEmpty(response) && response != "[]")
        {
            return ParseGeocodeResponse(response);
        }

        return null;  // No results found.
    }

    public async Task<string> ReverseGeocodeAsync( double latitude, double longitude)
    {
        // Invariant culture keeps the decimal point a dot; a comma-decimal locale would otherwise
        // produce an unreadable coordinate.
        string url = $"{_baseUrl}reverse?format=json&lat={latitude.ToString(CultureInfo.InvariantCulture)}&lon={longitude.ToString(CultureInfo.InvariantCulture)}";
        string response = await _httpClient.GetStringAsync(url);

        if (!string.IsNullOrEmpty(response))
        {
            return ParseReverseGeocodeResponse(response);
        }
        // An empty body is treated as not found and throws, unlike forward search which returns
        // null.
        throw new Exception("Location not found.");
    }

    /// <summary>
    /// With limit=1 the first "lat" and "lon" keys belong to the only result. Values are quoted
    /// strings in Nominatim output, which is why the pattern includes the opening quote.
    /// </summary>
    private Location ParseGeocodeResponse(string json)
    {
        // Manually parse the JSON to extract latitude and longitude from the first result.
        int latIndex = json.IndexOf("\"lat\":\"", StringComparison.OrdinalIgnoreCase);
        int lonIndex = json.IndexOf("\"lon\":\"", StringComparison.OrdinalIgnoreCase);

        if (latIndex != -1 && lonIndex != -1)
        {
            // 7 is the length of "lat":" including both quotes and the colon.
            latIndex += 7;  // Skip past "lat":"
            lonIndex += 7;  // Skip past "lon":"

            // Extract the lat and lon values as strings
            string latStr = json.Substring(latIndex, json.IndexOf("\"", latIndex, StringComparison.OrdinalIgnoreCase) - latIndex);
            string lonStr = json.Substring(lonIndex, json.IndexOf("\"", lonIndex, StringComparison.OrdinalIgnoreCase) - lonIndex);

            // Try to parse the latitude and longitude with CultureInfo.InvariantCulture for double parsing
            if (double.TryParse(latStr, NumberStyles.Float, CultureInfo.InvariantCulture, out double lat) &&
                double.TryParse(lonStr, NumberStyles.Float, CultureInfo.InvariantCulture, out double lon))
            {
                // Return the Location object
                return new Location
                {
                    Lat = lat,
                    Long = lon
                };
            }
        }

        // Reached when either key is missing or a value is not a number.
        throw new Exception("Invalid geocoding response.");
    }

    private string ParseReverseGeocodeResponse(string json)
    {
        // Manually parse the JSON to extract the address.
        int addressIndex = json.IndexOf("\"display_name\":\"", StringComparison.OrdinalIgnoreCase);

        if (addressIndex != -1)
        {
            // 16 is the length of "display_name":" with its quotes and colon.
            addressIndex += 16;  // Skip past "display_name":"
            int endIndex = json.IndexOf("\"", addressIndex, StringComparison.OrdinalIgnoreCase);
            // Stops at the first quote, so an escaped quote inside the name cuts the address
            // short.
            return json.Substring(addressIndex, endIndex - addressIndex);
        }
        throw new Exception("Invalid reverse geocoding response.");
    }
}
