// Stand-in for the ride upload web service, which can't be reached here. It works out its answer
// from the ride it is sent: the stops in the track and the segments between them.
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace ThirdRailsStubs
{
    /// <summary>
    /// A run of consecutive points whose Speed is 0 counts as one stop; each pair of consecutive
    /// stops makes a segment. A ride without points answers 400.
    /// </summary>
    public class RouteXServerStub : LoopbackHttpServer
    {
        private int _lastRideTrackId;

        public RouteXServerStub(int port) : base(port)
        {
        }

        protected override void Handle(HttpListenerContext context, string body)
        {
            JArray points = context.Request.HttpMethod == "POST" ? JToken.Parse(body)["Points"] as JArray : null;
            if (points == null || points.Count == 0)
            {
                Answer(context, 400, "{\"error\":\"A ride needs points\"}");
                return;
            }

            int stops = points.Where((point, index) => IsStopped(point) && (index == 0 || !IsStopped(points[index - 1]))).Count();
            Answer(context, 200, new JObject
            {
                ["RideTrackId"] = ++_lastRideTrackId,
                ["StationsDetected"] = stops,
                ["SegmentsCreated"] = System.Math.Max(0, stops - 1)
            }.ToString());
        }

        private static bool IsStopped(JToken point)
        {
            return (double?)point["Speed"] == 0;
        }
    }
}
