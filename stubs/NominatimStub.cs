// Stand-in for the Nominatim geocoding server, which can't be reached here. It searches and
// reverse-geocodes over the few stations and towns listed here, answering in Nominatim's JSON form.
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
        private static readonly List<StubPlace> Places = new List<StubPlace>
        {
            new StubPlace("London Paddington, Praed Street, London, England, United Kingdom", 51.5166, -0.1770, true),
            new StubPlace("Reading, Station Hill, Reading, England, United Kingdom", 51.4588, -0.9718, true),
            new StubPlace("Swindon, Station Road, Swindon, England, United Kingdom", 51.5655, -1.7855, true),
            new StubPlace("Chippenham, Cocklebury Road, Chippenham, England, United Kingdom", 51.4623, -2.1153, true),
            new StubPlace("Bath Spa, Dorchester Street, Bath, England, United Kingdom", 51.3776, -2.3571, true),
            new StubPlace("Swindon, Wiltshire, England, United Kingdom", 51.5584, -1.7812, false),
            new StubPlace("Didcot, Oxfordshire, England, United Kingdom", 51.6080, -1.2448, false),
            new StubPlace("Bath, Bath and North East Somerset, England, United Kingdom", 51.3813, -2.3590, false)
        };

        public NominatimStub(int port) : base(port)
        {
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

                // Only a whole-name match, ignoring case, is found here, unlike Nominatim's
                // free-text search, which also matches partial queries.
                var found = Places.Where(n => string.Equals(n.Name, name, StringComparison.OrdinalIgnoreCase) && (n.IsStation || !stationOnly));
                Answer(context, 200, new JArray(found.Take(int.Parse(query["limit"] ?? "10")).Select(ToJson)).ToString(Formatting.None));
            }
            else if (context.Request.Url.AbsolutePath == "/reverse")
            {
                double lat = double.Parse(query["lat"], CultureInfo.InvariantCulture);
                double lon = double.Parse(query["lon"], CultureInfo.InvariantCulture);
                // This always answers with the nearest listed place, however far away. Nominatim
                // reverse-geocodes against its whole map data and answers with an error where
                // nothing is found.
                Answer(context, 200, ToJson(Places.OrderBy(n => n.MetresTo(lat, lon)).First()).ToString(Formatting.None));
            }
            else
            {
                Answer(context, 404, "{}");
            }
        }

        private static JObject ToJson(StubPlace place)
        {
            // Only lat, lon and display_name are sent. Nominatim's results also carry fields such
            // as place_id, osm_type and boundingbox.
            return new JObject
            {
                ["lat"] = place.Lat.ToString(CultureInfo.InvariantCulture),
                ["lon"] = place.Lon.ToString(CultureInfo.InvariantCulture),
                ["display_name"] = place.DisplayName
            };
        }
    }
}
