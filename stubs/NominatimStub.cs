// Stand-in for the Nominatim geocoding server, which can't be reached here. It searches and
// reverse-geocodes over the places given to it, answering in Nominatim's JSON form.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ThirdRailsStubs
{
    /// <summary>
    /// GET /search?q=name or q=name railway:station, and GET /reverse?lat=..&amp;lon=.. for the nearest place.
    /// </summary>
    public class NominatimStub : LoopbackHttpServer
    {
        private const string StationSuffix = " railway:station";
        private readonly List<StubPlace> _places;

        public NominatimStub(int port, List<StubPlace> places) : base(port)
        {
            _places = places;
        }

        protected override void Handle(HttpListenerContext context, string body)
        {
            var query = context.Request.QueryString;
            if (context.Request.Url.AbsolutePath == "/search")
            {
                string name = query["q"];
                bool stationOnly = name.EndsWith(StationSuffix, StringComparison.OrdinalIgnoreCase);
                if (stationOnly)
                {
                    name = name.Substring(0, name.Length - StationSuffix.Length);
                }

                var found = _places.Where(n => string.Equals(n.Name, name, StringComparison.OrdinalIgnoreCase) && (n.IsStation || !stationOnly));
                Answer(context, 200, new JArray(found.Take(int.Parse(query["limit"] ?? "10")).Select(ToJson)).ToString(Formatting.None));
            }
            else if (context.Request.Url.AbsolutePath == "/reverse")
            {
                double lat = double.Parse(query["lat"], CultureInfo.InvariantCulture);
                double lon = double.Parse(query["lon"], CultureInfo.InvariantCulture);
                StubPlace nearest = _places.OrderBy(n => n.MetresTo(lat, lon)).FirstOrDefault();
                Answer(context, 200, nearest == null ? "{\"error\":\"Unable to geocode\"}" : ToJson(nearest).ToString(Formatting.None));
            }
            else
            {
                Answer(context, 404, "{}");
            }
        }

        private static JObject ToJson(StubPlace place)
        {
            return new JObject
            {
                ["lat"] = place.Lat.ToString(CultureInfo.InvariantCulture),
                ["lon"] = place.Lon.ToString(CultureInfo.InvariantCulture),
                ["display_name"] = place.Name
            };
        }
    }
}
