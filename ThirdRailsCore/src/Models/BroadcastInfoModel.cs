/*
 * Plain data holder for a broadcast's ID, origin, destination, rolling-stock and train text
 * fields, with no logic or validation of its own.
 */
namespace ThirdRailsCore.Models
{
    public class BroadcastInfoModel
    {
        public string ID { get; set; }
        public string Origin { get; set; }
        public string Destination { get; set; }
        public string PersonalName { get; set; }
        public string RollingStock { get; set; }
        public string StockInfo { get; set; }
        public string TagName { get; set; }
        public string TOC { get; set; }
        public string TrainNumber { get; set; }
    }
}
