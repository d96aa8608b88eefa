using System;
using ThirdRailsZeus.Model;

namespace ThirdRailsZeus.Runtime
{
    /// <summary>
    /// Plays a weather story: moves its position on by time or distance and blends the weather of
    /// the current anchor into that of the next one.
    /// </summary>
    public class ZeusController
    {
        private int _anchorIndex;

        public event EventHandler<SegmentChangedEventArgs> SegmentChanged;

        public WeatherStory Story { get; private set; }

        public WeatherAnchor CurrentAnchor
        {
            get { return Story?.Anchors[_anchorIndex]; }
        }

        /// <summary>
        /// Null once the story has reached its last anchor.
        /// </summary>
        public WeatherAnchor NextAnchor
        {
            get { return Story == null || IsCompleted ? null : Story.Anchors[_anchorIndex + 1]; }
        }

        /// <summary>
        /// From 0 at the current anchor's trigger value to 1 at the next one's.
        /// </summary>
        public double SegmentProgress { get; private set; }

        public double ElapsedSeconds { get; private set; }

        public double DistanceMeters { get; private set; }

        public WeatherState CurrentWeatherState { get; private set; }

        public bool IsCompleted { get; private set; }

        public bool IsWeatherHeld { get; private set; }

        /// <summary>
        /// Validates the story, which throws when it can't be played, and starts at its first anchor.
        /// </summary>
        public void Prepare(WeatherStory story)
        {
            if (story == null)
            {
                throw new ArgumentNullException(nameof(story));
            }

            story.Validate();
            Story = story;
            _anchorIndex = 0;
            ElapsedSeconds = 0;
            DistanceMeters = 0;
            IsCompleted = story.Anchors.Count == 1;
            SegmentProgress = IsCompleted ? 1 : 0;
            CurrentWeatherState = GetAnchorWeather(CurrentAnchor);
        }

        /// <summary>
        /// Moves the story on by the delta of its trigger mode and returns the new weather. While the
        /// weather is held, position and weather stay as they are.
        /// </summary>
        public WeatherState Update(double elapsedSeconds, double progressDeltaMeters)
        {
            if (Story == null)
            {
                throw new InvalidOperationException("Prepare a weather story before updating it.");
            }

            if (IsWeatherHeld)
            {
                return CurrentWeatherState;
            }

            ElapsedSeconds += elapsedSeconds;
            DistanceMeters += progressDeltaMeters;
            double position = Story.TriggerMode == WeatherTriggerMode.Time ? ElapsedSeconds : DistanceMeters;

            // Each anchor passed starts the next segment; reaching the last one completes the story.
            while (!IsCompleted && position >= NextAnchor.TriggerValue)
            {
                _anchorIndex++;
                IsCompleted = _anchorIndex == Story.Anchors.Count - 1;
                if (!IsCompleted)
                {
                    SegmentChanged?.Invoke(this, new SegmentChangedEventArgs(CurrentAnchor));
                }
            }

            if (IsCompleted)
            {
                SegmentProgress = 1;
                CurrentWeatherState = GetAnchorWeather(CurrentAnchor);
            }
            else
            {
                double start = CurrentAnchor.TriggerValue;
                SegmentProgress = Math.Max(0, Math.Min(1, (position - start) / (NextAnchor.TriggerValue - start)));
                CurrentWeatherState = Blend(GetAnchorWeather(CurrentAnchor), GetAnchorWeather(NextAnchor), SegmentProgress);
            }

            return CurrentWeatherState;
        }

        public void HoldWeather()
        {
            IsWeatherHeld = true;
        }

        public void ResumeWeather()
        {
            IsWeatherHeld = false;
        }

        public void ResetHoldState()
        {
            IsWeatherHeld = false;
        }

        /// <summary>
        /// Cloud, rain, wetness and snow come from the profile, temperature from the season and
        /// fog density from the fog mode.
        /// </summary>
        private WeatherState GetAnchorWeather(WeatherAnchor anchor)
        {
            WeatherState state = new WeatherState();
            switch (anchor.WeatherProfile)
            {
                case WeatherProfileType.Clear:
                    state.Cloudiness = 0.1;
                    break;
                case WeatherProfileType.Cloudy:
                    state.Cloudiness = 0.7;
                    state.Wetness = 0.1;
                    break;
                case WeatherProfileType.Rain:
                    state.Cloudiness = 0.9;
                    state.Precipitation = 0.6;
                    state.Wetness = 0.8;
                    break;
                case WeatherProfileType.Storm:
                    state.Cloudiness = 1;
                    state.Precipitation = 1;
                    state.Wetness = 1;
                    break;
                case WeatherProfileType.Snow:
                    state.Cloudiness = 0.9;
                    state.Precipitation = 0.6;
                    state.Wetness = 0.3;
                    state.GroundSnow = 0.8;
                    state.PiledSnow = 0.5;
                    break;
            }

            switch (Story.Season)
            {
                case Season.Summer:
                    state.Temperature = 22;
                    break;
                case Season.Autumn:
                    state.Temperature = 10;
                    break;
                case Season.Winter:
                    state.Temperature = 1;
                    break;
                default:
                    state.Temperature = 12;
                    break;
            }

            state.FogDensity = anchor.FogMode == FogMode.HeavyFog ? 0.9 : anchor.FogMode == FogMode.LightFog ? 0.3 : 0;
            return state;
        }

        private static WeatherState Blend(WeatherState from, WeatherState to, double progress)
        {
            Func<double, double, double> lerp = (a, b) => a + (b - a) * progress;
            return new WeatherState
            {
                Temperature = lerp(from.Temperature, to.Temperature),
                Cloudiness = lerp(from.Cloudiness, to.Cloudiness),
                Precipitation = lerp(from.Precipitation, to.Precipitation),
                Wetness = lerp(from.Wetness, to.Wetness),
                GroundSnow = lerp(from.GroundSnow, to.GroundSnow),
                PiledSnow = lerp(from.PiledSnow, to.PiledSnow),
                FogDensity = lerp(from.FogDensity, to.FogDensity)
            };
        }
    }
}
