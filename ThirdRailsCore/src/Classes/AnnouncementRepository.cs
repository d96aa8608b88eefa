/*
 * Turns English announcement phrases into the text to speak or show. A lookup first checks
 * Configuration: if it yields an object, that object's GetText answers alone. Otherwise the
 * built-in table supplies the English, German or Dutch phrase for ActiveLanguage; the constructor
 * fills this table once, keyed by upper-cased English. With UseRandomConfiguration set,
 * Configuration ignores the stored value and picks from VoiceConfigurations, so
 * VoiceConfigurations must be filled before any lookup in that mode. A change to ActiveLanguage
 * takes effect on the next lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ThirdRailsAnnouncements.Classes;

namespace ThirdRailsCore.Classes
{
    public class AnnouncementRepository
    {
        private AnnouncementLanguage _activeLanguage;
        private AnnouncementConfiguration _configuration;
        /// <summary>
        /// Keyed by the upper-cased English phrase so lookups ignore case. Add throws on a second
        /// entry with the same key, so "Calling at" and "Calling at " can both exist only because
        /// of the trailing space.
        /// </summary>
        private Dictionary<string, AnnouncementLocalization> _dictionary = new Dictionary<string, AnnouncementLocalization>();
        /// <summary>
        /// One generator kept for the instance's lifetime and reused by each random pick.
        /// </summary>
        private Random _random = new Random();

        public AnnouncementRepository(AnnouncementLanguage language)
        {
            this._activeLanguage = language;

            FillDictionary();
        }



        private void FillDictionary()
        {
            AddLocalizationForKey("Guard is present on this service", "Schaffner ist in diesem Dienst anwesend", "Conducteur is aanwezig op deze dienst");
            AddLocalizationForKey("Not in Service", "Nicht in Betrieb", "Geen dienst");
            AddLocalizationForKey("Next Stop", "Nächste Station", "Volgende station");
            AddLocalizationForKey("Approaching", "nähert sich", "Naderen we");
            AddLocalizationForKey("Calling at", "Stopping in", "met stops in");
            AddLocalizationForKey("Calling at ", "Stopping in", "Gestopt in");
            AddLocalizationForKey("Now", "Jetzt", "nu");
            AddLocalizationForKey("To", "Nach", "Naar");
            AddLocalizationForKey("This is the", "Dies ist das", "Dit is de");
            AddLocalizationForKey("service", "Dienstleistung", "dienst");
            AddLocalizationForKey("and final destination", "und zuletzt in", "en eind station");
            AddLocalizationForKey("Platform", "Bahnsteig", "Spoor");
            AddLocalizationForKey("Currently boarding at", "Derzeit einsteigen bei", "Momenteel in");
            AddLocalizationForKey("Scheduled departure at", "Geplante Abfahrt um", "Gepland vertrek om");
            AddLocalizationForKey("o'clock", "Uhr", "Uur");
            AddLocalizationForKey("Arriving in", "Ankunft in", "Aankomst in");
            AddLocalizationForKey("At", "Um", "Om");
            AddLocalizationForKey("Our next stop will be", "In kürze erreichen wir", "Onze volgende stop is");
            AddLocalizationForKey("This train will terminate here", "Dieser Zug endet hier", "Dit is het eindpunt van deze trein");
            AddLocalizationForKey("The platform is on the right-hand side in driving direction", "Ausstieg in fahrtrichtung Rechts", "Het perron bevindt zich in de rijrichting rechts");
            AddLocalizationForKey("The platform is on the left-hand side in driving direction", "Ausstieg in fahrtrichtung Links", "Het perron bevindt zich in de rijrichting links");
            AddLocalizationForKey("Our next stop will be, our final destination", "Unser nächster Halt wird unser endgültiges Ziel sein ", "Onze volgende stop is het eindpunt van deze trein");
        }

        public Dictionary<string,AnnouncementLocalization> GetDictionary()
        {
            return this._dictionary;
        }


        public AnnouncementLanguage ActiveLanguage
        {
            get
            {
                return this._activeLanguage;
            }

            set
            {
                this._activeLanguage = value;
            }
        }

        /// <summary>
        /// With UseRandomConfiguration set, each read draws a fresh pick, so two reads in a row can
        /// return different entries. The value stored through the setter is returned only while the
        /// flag is cleared.
        /// </summary>
        public AnnouncementConfiguration Configuration 
        {
            get
            {
                if (this.UseRandomConfiguration)
                {
                    return this.GetRandomConfiguration();
                }

                return _configuration;
            }

            set
            {
                _configuration = value;
            }
        }

        public List<AnnouncementConfiguration> VoiceConfigurations
        {
            get;
            set;
        }

        public bool UseRandomConfiguration { get; set; }

        /// <summary>
        /// Random.Next(n) yields 0 to n-1, so with three entries the index is 0, 1 or 2. With no
        /// entries, Next(0) returns 0 and the index throws ArgumentOutOfRangeException. A null list
        /// throws NullReferenceException.
        /// </summary>
        private AnnouncementConfiguration GetRandomConfiguration()
        {
            if (this.VoiceConfigurations.Count == 1)
            {
                return this.VoiceConfigurations.First();
            }
            else
            {
                int index = _random.Next(this.VoiceConfigurations.Count);

                return this.VoiceConfigurations[index];
            }
        }

        private void AddLocalizationForKey( string englisch, string german, string dutch )
        {
            _dictionary.Add(englisch.ToUpper(), new AnnouncementLocalization(englisch, german, dutch));
        }

        /// <summary>
        /// Reports whether the result carries a "${" placeholder that the caller still has to fill;
        /// a null result gives false rather than throwing.
        /// </summary>
        public string GetLocalization(string englischKey, out bool hasParameter)
        {
            string localized = GetLocalization(englischKey);
            hasParameter = localized != null && localized.Contains("${");

            return localized;
        }
        /// <summary>
        /// A configuration, when present, answers every key and the built-in table is not
        /// consulted. Otherwise the key matches regardless of case: "next stop" with German active
        /// gives "Nächste Station", and a key with no entry comes back unchanged.
        /// </summary>
        public string GetLocalization(string englischKey)
        {
            if (this.Configuration != null)
            {
                return this.Configuration.GetText(englischKey);
            }
            else
            {
                AnnouncementLocalization item = null;

                // A null key throws here through ToUpper.
                if (this._dictionary.TryGetValue(englischKey.ToUpper(), out item))
                {
                    // Kept for a language value outside the three cases, so the caller's key is
                    // returned as given.
                    string result = englischKey;

                    switch (this._activeLanguage)
                    {
                        case AnnouncementLanguage.Englisch:

                            result = item.Englisch;
                            break;

                        case AnnouncementLanguage.German:
                            result = item.German;
                            break;

                        case AnnouncementLanguage.Dutch:
                            result = item.Dutch;
                            break;
                    }

                    return result;
                }
                else
                {
                    return englischKey;
                }
            }

        }
    }
}
