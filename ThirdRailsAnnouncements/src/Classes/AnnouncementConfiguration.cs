using System;
using System.Collections.Generic;

namespace ThirdRailsAnnouncements.Classes
{
    /// <summary>
    /// The phrase texts of one announcement voice, keyed by the English phrase with case ignored.
    /// </summary>
    public class AnnouncementConfiguration
    {
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public void SetText(string englischKey, string text)
        {
            _texts[englischKey] = text;
        }

        /// <summary>
        /// An unknown key comes back as given, as with the built-in table.
        /// </summary>
        public string GetText(string englischKey)
        {
            string text;
            return _texts.TryGetValue(englischKey, out text) ? text : englischKey;
        }
    }
}
