/*
 * Plain data record bundling identity strings, X and Y coordinates, a speed with a separate Unit
 * string, announcement text and type, a simulator name and a nested LiveWeatherModel, with no
 * logic or validation.
 */
namespace ThirdRailsCore.Models
{
    public class PositionModel
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Speed { get; set; }
        public string Unit { get; set; }
        public string Loco { get; set; }
        public string Tag { get; set; }
        public string Announcement { get; set; }
        public string AnnouncementType { get; set; }
        public string DriveType { get; set; }
        public string Simulator { get; set; }
        public LiveWeatherModel Weather { get; set; }
    }
}
