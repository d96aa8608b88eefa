/*
 * Reads and writes the text of XML child nodes found by XPath relative to an element, and picks
 * the first filled translation of a localized string.
 */
using System.Xml;  

namespace ThirdRailsCore.Helpers
{
    public static class XMLHelper
    {
        /// <summary>
        /// A missing node and an empty one both give an empty string, so callers can't tell them
        /// apart.
        /// </summary>
        public static string GetValueFromNode(XmlElement node, string name)
        {

            XmlNode subNode = node.SelectSingleNode(name);

            if (subNode != null)
            {
                return subNode.InnerText;
            }

            return string.Empty;

        }

        /// <summary>
        /// Does nothing when the path matches no node; it never creates one.
        /// </summary>
        public static void SetValueToNode(XmlElement node, string name, string newValue)
        {

            XmlNode subNode = node.SelectSingleNode(name);

            if (subNode != null)
            {
                subNode.InnerText = newValue;
            }

        }


        /// <summary>
        /// Tries languages in the array's fixed order and returns the first non-empty text, so
        /// English wins whenever present. It returns an empty string if none is filled.
        /// </summary>
        public static string GetLocalizedString(XmlElement element, string nodeName)
        {
            string result = string.Empty;

            string[] languages = { "English", "German", "French", "Italian", "Spanish", "Dutch", "Polish", "Russian" };

            foreach (string lang in languages)
            {
                result = GetValueFromNode(element, nodeName + "/Localisation-cUserLocalisedString/" + lang );

                if (!string.IsNullOrEmpty(result))
                {
                    break;
                }
            }

            return result;
        }



    }
}
