using System;
using System.Text.RegularExpressions;

namespace ThirdRailsCore.Classes
{
    public static class WordFilter
    {
        // we need to filter cunt, dick, fuck, cock, bitch, asshole, suck, motherfucker, motherfocker
        private static string _inapropiateWordParts = @"(?i)(\bcunt\b|\bdick\b|\bcock\b|\bbitch\b|fuck|suck|asshole|dickhead|motherfocker|motherfucker)";

        /// <summary>
        /// Each match is swapped for one asterisk, so "fucking" becomes "*ing". The words that need
        /// \b only match as whole words.
        /// </summary>
        public static string FilterWords(string text)
        {
            Regex regex = new Regex(_inapropiateWordParts);
            return regex.Replace(text, "*");
        }

        public static string HasInappropiateWords(string text)
        {
            Regex regex = new Regex(_inapropiateWordParts);
            // The first matched word, or an empty string when there is none.
            return regex.Match(text).Value;
        }
    }
}
