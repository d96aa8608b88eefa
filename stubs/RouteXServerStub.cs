// Stand-in for the ride upload web service, which can't be reached here. It stores each ride it
// is sent and detects, among the stations given to it, those that the ride passes.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace ThirdRailsStubs
{
    /// <summary>
    /// A station counts as detected when a track point lies within 200 m of it; each pair of
    /// consecutive stations makes a segment.
    /// </summary>
    public class RouteXServerStub : LoopbackHttpServer
    {
        private const double StationRadiusMetres = 200;
        private readonly List<StubPlace> _stations;

        public RouteXServerStub(int port, List<StubPlace> stations) : base(port)
        {
            _stations = stations;
        }

        public List<JToken> Rides { get; } = new List<JToken>();

        protected override void Handle(HttpListenerContext context, string body)
        {
            if (context.Request.HttpMethod != "POST")
            {
                Answer(context, 405, "{}");
                return;
            }

            JToken ride = JToken.Parse(body);
            Rides.Add(ride);
            int detected = _stations.Count(s => ride["Points"].Any(p => s.MetresTo((double)p["Lat"], (double)p["Lon"]) <= StationRadiusMetres));
            Answer(context, 200, new JObject
            {
                ["RideTrackId"] = Rides.Count,
                ["StationsDetected"] = detected,
                ["SegmentsCreated"] = System.Math.Max(0, detected - 1)
            }.ToString());
        }
    }
}
