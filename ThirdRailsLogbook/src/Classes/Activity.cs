using System.Collections.Generic;
using System.Linq;
using ThirdRailsCore.Classes;
using ThirdRailsCore.Helpers;

namespace ThirdRailsLogbook.Classes
{
    /// <summary>
    /// Activity model mapping class
    /// </summary>
    public class Activity : ActivityBase
    {
        public List<TimeTableRow> TimeTable { get; set; } = new List<TimeTableRow>();

        public List<Location> Locations { get; set; } = new List<Location>();

        public List<string> Spads { get; set; } = new List<string>();

        public List<Comment> Comments { get; set; } = new List<Comment>();

        public Activity()
        {
        }

        /// <summary>
        /// Max speed in Km/h
        /// </summary>
        public double MaxSpeedKm
        {
            // Converts the mile-based maximum, so this is zero whenever MaxSpeed is zero.
            get
            {
                return TRGeoUtils.MilesToKilometer(MaxSpeed);
            }
        }

        /// <summary>
        /// Max speed in Miles/h
        /// </summary>
        public double MaxSpeed
        {
            get
            {
                double result = 0d;
                // With no locations the maximum is zero rather than an error from Max on an empty
                // list.
                if (Locations != null && Locations.Count > 0)
                {
                    // Absolute values are used so a negative speed, such as reversing at 40,
                    // counts as 40.
                    result = Locations.Max(n => System.Math.Abs(n.Speed));
                }

                return result;
            }
        }

        public int SpadCount
        {
            get
            {
                return Spads.Count;
            }
        }

        public int CommentCount
        {
            get
            {
                return Comments.Count;
            }
        }
    }

    /// <summary>
    /// Base activity to increase object size
    /// </summary>
    public class ActivityBase
    {
        private string _guid;

        /// <summary>
        /// Activity identification
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Version of the activity object
        /// This is used by the backend to antipate changes of the object structure or so.
        /// </summary>
        public int Version { get; set; }

        /// <summary>
        /// Activity unique global identification
        /// </summary>
        public string Guid
        {
            get
            {
                return _guid;
            }
            set
            {
                _guid = value;
            }
        }

        /// <summary>
        /// User name
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// Date the activity was done
        /// </summary>
        public System.DateTime Date { get; set; }

        /// <summary>
        /// Replicate date for year based "group by" queries
        /// </summary>
        public int Year { get { return Date.Year; } }

        /// <summary>
        /// Description of the activity
        /// </summary>
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// Writeen note of string, usually register when activity needs to be duplicated because of some issue
        /// </summary>
        public string Note { get; set; } = string.Empty;

        /// <summary>
        /// Activity Origin
        /// </summary>
        public string Origin { get; set; } = string.Empty;

        /// <summary>
        /// Activity Destination
        /// </summary>
        public string Destination { get; set; } = string.Empty;

        /// <summary>
        /// Real Drive Type
        /// </summary>
        public ThirdRailsCore.Enums.RealDriveType RealDriveType { get; set; }

        /// <summary>
        /// Activity Type
        /// </summary>
        public ActivityType ActivityType { get; set; } = ActivityType.Freight;

        /// <summary>
        /// Loco used
        /// </summary>
        public string Loco { get; set; } = string.Empty;

        /// <summary>
        /// Locomotive Class
        /// </summary>
        public string Class { get; set; } = string.Empty;

        /// <summary>
        /// Driver name
        /// </summary>
        public string Driver { get; set; } = string.Empty;

        /// <summary>
        /// Stock info
        /// </summary>
        public string Stock { get; set; } = string.Empty;

        /// <summary>
        /// Activity Company
        /// "No Name" for random services.
        /// </summary>
        public string TOC { get; set; } = string.Empty;

        /// <summary>
        /// Country where the activity happended
        /// This info is provided by the Server
        /// </summary>
        public string Country { get; set; } = string.Empty;

        /// <summary>
        /// Route where the activity happended
        /// This info is provided by the Server
        /// </summary>
        public string Route { get; set; } = string.Empty;

        /// <summary>
        /// Scenario where the activity happended
        /// This info is provided by the Server
        /// </summary>
        public string Scenario { get; set; } = string.Empty;

        /// <summary>
        /// Scenario Checksum source
        /// This info is provided by the Server
        /// </summary>
        public string ScenarioSource { get; set; } = string.Empty;

        /// <summary>
        /// Simulator used
        /// </summary>
        public string Simulator { get; set; } = "TSC";

        /// <summary>
        /// Start DateTime
        /// </summary>
        public System.DateTime StartDateTime { get; set; }

        /// <summary>
        /// End DateTime
        /// </summary>
        public System.DateTime EndDateTime { get; set; }

        /// <summary>
        /// Activity duration as it "Time Span"
        /// </summary>
        public System.TimeSpan Duration
        {
            get
            {
                // Negative when the end is earlier than the start; zero when neither is set.
                return EndDateTime - StartDateTime;
            }
        }

        /// <summary>
        /// Activity distance in miles
        /// </summary>
        public double Distance { get; set; }

        /// <summary>
        /// Activity distance in to Kilometer
        /// </summary>
        public double DistanceKm
        {
            get
            {
                return TRGeoUtils.MilesToKilometer(Distance);
            }
        }

        /// <summary>
        /// Activity is being republished
        /// </summary>
        public bool Republish { get; set; }
    }

    /// <summary>
    /// Holds only the server-provided fields plus the Id, for reading or sending a lighter record.
    /// </summary>
    public class ActivityLogInfo
    {
        /// <summary>
        /// Activity identification
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Country where the activity happended
        /// This info is provided by the Server
        /// </summary>
        public string Country { get; set; } = string.Empty;

        /// <summary>
        /// Route where the activity happended
        /// This info is provided by the Server
        /// </summary>
        public string Route { get; set; } = string.Empty;

        /// <summary>
        /// Scenario where the activity happended
        /// This info is provided by the Server
        /// </summary>
        public string Scenario { get; set; } = string.Empty;

        /// <summary>
        /// Scenario Checksum source
        /// This info is provided by the Server
        /// </summary>
        public string ScenarioSource { get; set; } = string.Empty;
    }

    /// <summary>
    /// Summary activity class to increase less activity instantiations.
    /// </summary>
    public class ActivitySummary
    {
        /// <summary>
        /// Date the activity was done
        /// </summary>
        public System.DateTime Date { get; set; }

        /// <summary>
        /// Activity distance in miles
        /// </summary>
        public double Distance { get; set; }

        /// <summary>
        /// Driver name
        /// </summary>
        public string Driver { get; set; }
    }

    /// <summary>
    /// Social activity to increase less activity instantiations.
    /// </summary>
    public class ActivitySocial
    {
        /// <summary>
        /// Same field names as Activity, so the logbook can read just the SPAD and comment lists
        /// from a stored activity.
        /// </summary>
        public List<string> Spads { get; set; } = new List<string>();

        public List<Comment> Comments { get; set; } = new List<Comment>();
    }

    /// <summary>
    /// Comment class
    /// </summary>
    public class Comment
    {
        public string Guid { get; set; }

        public System.DateTime Date { get; set; }

        public string DateAsString
        {
            get
            {
                // Example: 5 March 2024, 14:07 gives "05-03-2024 at 14:07", using the local Date
                // without time zone.
                return Date.ToString("dd-MM-yyyy") + " at " +Date.ToString("HH:mm");
            }
        }


        public string User { get; set; }

        public string Text { get; set; }
    }

}
