using System;
using ThirdRailsZeus.Model;

namespace ThirdRailsZeus.Runtime
{
    /// <summary>
    /// Raised when a story passes an anchor; FromAnchor is the anchor the new segment starts from.
    /// </summary>
    public class SegmentChangedEventArgs : EventArgs
    {
        public SegmentChangedEventArgs(WeatherAnchor fromAnchor)
        {
            FromAnchor = fromAnchor;
        }

        public WeatherAnchor FromAnchor { get; }
    }
}
