// Stand-in data: a named place that the geocoding and ride upload stand-ins know.
namespace ThirdRailsStubs
{
    /// <summary>
    /// A named point, which is a railway station or another place.
    /// </summary>
    public class StubPlace
    {
        public StubPlace(string name, double lat, double lon, bool isStation)
        {
            Name = name;
            Lat = lat;
            Lon = lon;
            IsStation = isStation;
        }

        public string Name { get; }
        public double Lat { get; }
        public double Lon { get; }
        public bool IsStation { get; }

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
