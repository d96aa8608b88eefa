/*
 * Holds the details describing one broadcast session as plain settable properties: identity,
 * service, rolling stock, timetable sources, weather and simulator. Most string values start as
 * empty strings, so a getter returns null only after null has been assigned. Only the RollingStock
 * setter applies a rule. Two computed flags report which timetable sources are present. Clone
 * hands out a shallow copy, and the class is marked serializable with the weather story excluded.
 */
using System;
using System.Collections.Generic;
using ThirdRailsCore.Enums;
using ThirdRailsZeus.Model;

namespace ThirdRailsCore.Classes
{
    [Serializable]
    public class BroadCastInfo
    {
        /// <summary>
        /// Each backing field starts as an empty string or a default text, so a new instance needs
        /// no null checks on these properties.
        /// </summary>
        private string _tagName = string.Empty;
        private string _personalName = string.Empty;
        private string _steamId = string.Empty;
        /// <summary>
        /// Starts as "k"; other code may replace it through SpeedIn.
        /// </summary>
        private string _speedIn = "k";
        private string _trainNumber = string.Empty;
        private string _origin = string.Empty;
        private string _destination = string.Empty;
        /// <summary>
        /// Starts as "Unknown", which also means a later "Unknown Loco" assignment is ignored until
        /// this is cleared to null or empty.
        /// </summary>
        private string _rollingStock = "Unknown";
        private string _stockInfo = string.Empty;
        private string _toc = string.Empty;
        private string _tag = string.Empty;
        private string _timeTableFilePath = string.Empty;

        /// <summary>
        /// The field attribute targets the compiler-generated backing field, so binary
        /// serialization skips the weather story and it is null after deserialization.
        /// </summary>
        [field: NonSerialized]
        public WeatherStory WeatherStory { get; set; }
        public SimulatorType SimulatorType { get; set; }
        public string TagName
        {
            get
            {
                return _tagName;
            }
            set
            {
                _tagName = value;
            }
        }

        public string PersonalName
        {
            get
            {
                return _personalName;
            }
            set
            {
                _personalName = value;
            }
        }

        public string SteamId
        {
            get
            {
                return _steamId;
            }
            set
            {
                _steamId = value;
            }
        }

        public string SpeedIn
        {
            get
            {
                return _speedIn;
            }
            set
            {
                _speedIn = value;
            }
        }

        public string TrainNumber
        {
            get
            {
                return _trainNumber;
            }
            set
            {
                _trainNumber = value;
            }
        }

        public string Origin
        {
            get
            {
                return _origin;
            }
            set
            {
                _origin = value;
            }
        }

        public string Destination
        {
            get
            {
                return _destination;
            }
            set
            {
                _destination = value;
            }
        }

        public string RollingStock
        {
            get
            {
                return _rollingStock;
            }
            // Any value except "Unknown Loco" is stored as given, null included. "Unknown Loco",
            // in any letter case, is stored only when the current value is null or empty. Example:
            // with the default "Unknown", assigning "UNKNOWN LOCO" leaves "Unknown". After
            // assigning "", the same call stores it.
            set
            {
                if (!string.Equals(value, "Unknown Loco", StringComparison.OrdinalIgnoreCase))
                {
                    _rollingStock = value;
                }
                else if (string.IsNullOrEmpty(_rollingStock))
                {
                    _rollingStock = value;
                }
            }
        }

        public string StockInfo
        {
            get
            {
                return _stockInfo;
            }
            set
            {
                _stockInfo = value;
            }
        }

        public string TOC
        {
            get
            {
                return _toc;
            }
            set
            {
                _toc = value;
            }
        }

        public string Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                _tag = value;
            }
        }
        public string TimeTableFilePath
        {
            get
            {
                return _timeTableFilePath;
            }
            set
            {
                _timeTableFilePath = value;
            }
        }

        /// <summary>
        /// Both flags below read this list, so a null list and an empty list count the same way.
        /// </summary>
        public List<TimeTableRow> LiveTimeTable { get; set; }

        /// <summary>
        /// Indicates if a live timetable is available from the active simulator
        /// </summary>
        public bool HasLiveTimetable => LiveTimeTable != null && LiveTimeTable.Count > 0;

        /// <summary>
        /// Indicates if any timetable source is available (live or file-based)
        /// </summary>
        public bool HasAnyTimetable => HasLiveTimetable || !string.IsNullOrEmpty(TimeTableFilePath);

        public string LiveServiceId { get; set; }

        public RealDriveType RealDriveType { get; set; }

        public bool IsRTTUKDrive { get; set; }

        public bool IsScenarioFromTS { get; set; }
        public ServiceType ServiceType { get; set; }

        /// <summary>
        /// A combination of route and scenario name like Kent Main lines - New day
        /// </summary>
        public string RouteAndScenario { get; set; }

        public bool ShowWeatherProgress { get; set; }

        /// <summary>
        /// MemberwiseClone copies field by field, so the clone shares the same LiveTimeTable list
        /// and WeatherStory object with the original. Changing either list's contents shows up in
        /// both.
        /// </summary>
        public BroadCastInfo Clone()
        {
            return MemberwiseClone() as BroadCastInfo;
        }
    }
}
