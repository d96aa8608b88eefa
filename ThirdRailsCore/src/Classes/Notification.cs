/*
 * Holds one notification record: the user it belongs to, its type and the activity it refers to.
 */
using ThirdRailsCore.Enums;

namespace ThirdRailsCore.Classes
{
    public class Notification
    {
        public int Id { get; set; }
        public string UserGuid { get; set; }
        public NotificationType NotificationType { get; set; }
        public int ActivityId { get; set; }
        public string ActivityGuid { get; set; }
        public string ActivityDescription { get; set; }
        public string NotifyUser { get; set; }
    }
}
