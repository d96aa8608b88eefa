// Stand-in for the live radar web service, which can't be reached here. It takes the radar's
// five POSTs, refuses those without an APIKey header, and keeps what was sent so it can be read back.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace ThirdRailsStubs
{
    /// <summary>
    /// Answers 401 without an APIKey and 404 on any other path; keeps each request taken as
    /// { Path, ApiKey, Body }.
    /// </summary>
    public class RadarServerStub : LoopbackHttpServer
    {
        private static readonly string[] Paths =
        {
            "/api/radar/PostBroadcastInfo", "/api/radar/PostPois", "/api/radar/PostLocation", "/api/radar/PostStations", "/api/radar/DeletePoints"
        };

        public RadarServerStub(int port) : base(port)
        {
        }

        public List<JObject> Received { get; } = new List<JObject>();

        protected override void Handle(HttpListenerContext context, string body)
        {
            string apiKey = context.Request.Headers["APIKey"];
            string path = context.Request.Url.AbsolutePath;
            if (string.IsNullOrEmpty(apiKey))
            {
                Answer(context, 401, "{}");
            }
            else if (context.Request.HttpMethod != "POST" || !Paths.Contains(path))
            {
                Answer(context, 404, "{}");
            }
            else
            {
                Received.Add(new JObject { ["Path"] = path, ["ApiKey"] = apiKey, ["Body"] = JToken.Parse(body) });
                Answer(context, 200, "{}");
            }
        }
    }
}
