// Stand-in data: a place that the geocoding stand-in knows.
namespace ThirdRailsStubs
{
    /// <summary>
    /// A point with Nominatim's display name; its first part, before the first comma, is the name
    /// searched for. It is a railway station or another place.
    /// </summary>
    public class StubPlace
    {
        public StubPlace(string displayName, double lat, double lon, bool isStation)
        {
            DisplayName = displayName;
            Lat = lat;
            Lon = lon;
            IsStation = isStation;
        }

        public string DisplayName { get; }
        public double Lat { get; }
        public double Lon { get; }
        public bool IsStation { get; }

        public string Name => DisplayName.Split(',')[0];

        /// <summary>
        /// Great-circle distance in metres.
        /// </summary>
        public double MetresTo(double lat, double lon)
        {
            double toRadians = System.Math.PI / 180;
            double a = System.Math.Pow(System.Math.Sin((lat - Lat) * toRadians / 2), 2)
                + System.Math.Cos(Lat * toRadians) * System.Math.Cos(lat * toRadians) * System.Math.Pow(System.Math.Sin((lon - Lon) * toRadians / 2), 2);
            return 2 * 6371000 * System.Math.Asin(System.Math.Sqrt(a));
        }
    }
}
