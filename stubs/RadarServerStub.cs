// Stand-in for the live radar web service, which can't be reached here. It takes the radar's
// POSTs, refuses those without an APIKey header, and keeps what was sent so it can be read back.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace ThirdRailsStubs
{
    /// <summary>
    /// Keeps the latest broadcast info and POIs per ID, the positions sent, and the stations by key.
    /// DeletePoints removes the positions of an ID.
    /// </summary>
    public class RadarServerStub : LoopbackHttpServer
    {
        public RadarServerStub(int port) : base(port)
        {
        }

        public Dictionary<string, JToken> BroadcastInfos { get; } = new Dictionary<string, JToken>();
        public Dictionary<string, JToken> Pois { get; } = new Dictionary<string, JToken>();
        public List<JToken> Positions { get; } = new List<JToken>();
        public Dictionary<string, JToken> Stations { get; } = new Dictionary<string, JToken>();
        public string LastApiKey { get; private set; }

        protected override void Handle(HttpListenerContext context, string body)
        {
            string apiKey = context.Request.Headers["APIKey"];
            if (string.IsNullOrEmpty(apiKey))
            {
                Answer(context, 401, "{}");
                return;
            }

            LastApiKey = apiKey;
            JToken content = JToken.Parse(body);
            switch (context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath)
            {
                case "POST /api/radar/PostBroadcastInfo":
                    BroadcastInfos[(string)content["ID"]] = content;
                    break;
                case "POST /api/radar/PostPois":
                    Pois[(string)content["ID"]] = content;
                    break;
                case "POST /api/radar/PostLocation":
                    Positions.Add(content);
                    break;
                case "POST /api/radar/PostStations":
                    content.ToList().ForEach(n => Stations[(string)n["Key"]] = n);
                    break;
                case "POST /api/radar/DeletePoints":
                    Positions.RemoveAll(n => (string)n["ID"] == (string)content["ID"]);
                    break;
                default:
                    Answer(context, 404, "{}");
                    return;
            }

            Answer(context, 200, "{}");
        }
    }
}
