using System;
using System.Collections.Generic;

namespace ThirdRailsZeus.Model
{
    /// <summary>
    /// A run of weather anchors, played in order of their trigger values.
    /// </summary>
    public class WeatherStory
    {
        public Season Season { get; set; }
        public WeatherTriggerMode TriggerMode { get; set; }
        public List<WeatherAnchor> Anchors { get; set; } = new List<WeatherAnchor>();

        /// <summary>
        /// Throws when the story can't be played. Season Auto is valid, as it is resolved later.
        /// </summary>
        public void Validate()
        {
            if (Anchors == null || Anchors.Count == 0)
            {
                throw new InvalidOperationException("The weather story has no anchors.");
            }

            for (int i = 0; i < Anchors.Count; i++)
            {
                WeatherAnchor anchor = Anchors[i];
                if (anchor.Sequence != i)
                {
                    throw new InvalidOperationException($"Anchor {i} has Sequence {anchor.Sequence}; it must be its index {i}.");
                }

                if (anchor.TriggerMode != TriggerMode)
                {
                    throw new InvalidOperationException($"Anchor {i} is triggered by {anchor.TriggerMode}, but the story by {TriggerMode}.");
                }

                if (i > 0 && anchor.TriggerValue <= Anchors[i - 1].TriggerValue)
                {
                    throw new InvalidOperationException($"Anchor {i} has trigger value {anchor.TriggerValue}, which doesn't rise above anchor {i - 1}'s {Anchors[i - 1].TriggerValue}.");
                }
            }
        }
    }
}
