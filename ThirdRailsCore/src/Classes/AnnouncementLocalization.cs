/*
 * Holds one announcement phrase in English, German and Dutch, all set once by the constructor.
 * AnnouncementRepository stores these under the upper-cased English text.
 */
namespace ThirdRailsCore.Classes
{
    public class AnnouncementLocalization
    {
        public string Englisch { get; set; }
        public string German { get; set; }
        public string Dutch { get; set; }


        public AnnouncementLocalization( string englisch, string german, string dutch )
        {
            this.Englisch = englisch;
            this.German = german;
            this.Dutch = dutch;
        }
    }
}
