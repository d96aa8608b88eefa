// Stand-in for the simulator's local HTTP interface (Train Sim World, usually on port 31270),
// which can't run here. It checks the DTGCommKey header, answers the scenario's time of day with
// the local time given to it, and keeps the weather values set on it so they can be read back.
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using Newtonsoft.Json.Linq;

namespace ThirdRailsStubs
{
    /// <summary>
    /// GET /get/TimeOfDay.Data, PATCH /set/WeatherManager.Name?Value=x, GET /get/WeatherManager.Name.
    /// </summary>
    public class TswSimulatorStub : LoopbackHttpServer
    {
        private const string WeatherManager = "WeatherManager.";
        private readonly string _commKey;
        private readonly string _localTimeISO8601;
        private readonly ConcurrentDictionary<string, double> _weather = new ConcurrentDictionary<string, double>();

        public TswSimulatorStub(int port, string commKey, string localTimeISO8601) : base(port)
        {
            _commKey = commKey;
            _localTimeISO8601 = localTimeISO8601;
        }

        /// <summary>
        /// When false, weather PATCHes get no answer, as from a simulator that hangs.
        /// </summary>
        public bool AnswerPatches { get; set; } = true;

        protected override void Handle(HttpListenerContext context, string body)
        {
            string path = context.Request.Url.AbsolutePath;
            if (context.Request.Headers["DTGCommKey"] != _commKey)
            {
                Answer(context, 403, "{\"Result\":\"Error\",\"Message\":\"Invalid DTGCommKey\"}");
            }
            else if (context.Request.HttpMethod == "GET" && path == "/get/TimeOfDay.Data")
            {
                Answer(context, 200, new JObject { ["Result"] = "Success", ["Values"] = new JObject { ["LocalTimeISO8601"] = _localTimeISO8601 } }.ToString());
            }
            else if (context.Request.HttpMethod == "PATCH" && path.StartsWith("/set/" + WeatherManager))
            {
                if (AnswerPatches)
                {
                    _weather[path.Substring(5)] = double.Parse(context.Request.QueryString["Value"], CultureInfo.InvariantCulture);
                    Answer(context, 200, "{\"Result\":\"Success\"}");
                }
            }
            else if (context.Request.HttpMethod == "GET" && path.StartsWith("/get/" + WeatherManager) && _weather.ContainsKey(path.Substring(5)))
            {
                Answer(context, 200, new JObject { ["Result"] = "Success", ["Values"] = new JObject { ["Value"] = _weather[path.Substring(5)] } }.ToString());
            }
            else
            {
                Answer(context, 404, "{\"Result\":\"Error\",\"Message\":\"Unknown path\"}");
            }
        }
    }
}
