/*
 * Reads and rewrites the destinations attached to player spawn markers in a scenario XML file. The
 * constructor loads the whole file into an XDocument after removing characters XML does not allow.
 * Read turns each player spawn marker into a QDScenario holding its destinations. Write finds the
 * marker whose start name matches a QDScenario, replaces its destination elements from a template
 * and saves the file back to the same path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace ThirdRailsCore.Classes
{
    /// <summary>
    /// XML StringWriter with utf8
    /// </summary>
    public class Utf8StringWriter : StringWriter
    {
        /// <summary>
        /// Reporting UTF-8 makes an XmlWriter over this writer declare encoding utf-8 instead of
        /// the UTF-16 that StringWriter reports.
        /// </summary>
        public override Encoding Encoding
        {
            get { return Encoding.UTF8; }
        }
    }

    public class QDReaderWriter
    {
        private string _xmlFilePath = string.Empty;

        public QDReaderWriter(string xmlFilePath)
        {
            this._xmlFilePath = xmlFilePath;
            this.XMLDocument = LoadDocument(xmlFilePath);
            // The declaration is set to version 1.0, utf-8, so the saved file declares UTF-8
            // whatever the source declared.
            this.XMLDocument.Declaration = new XDeclaration("1.0", "utf-8", null);
        }

        private XDocument XMLDocument { get; set; }

        private List<XElement> GetPlayerSpawnElements()
        {
            List<XElement> playerSpawnElements = new List<XElement>();
            // Selects every owned entity under the network spawn point properties; only those
            // whose blueprint is the player spawn marker are kept below.
            var ownedEntities=this.XMLDocument.XPathSelectElements("cRecordSet/Record/cScenarioNetworkProperties/Property/cScenarioNetworkProperties-cUnlinkedPropertyPair/Property/Network-cSpawnPointProperty/Entity/cOwnedEntity");
            foreach (var ownedEntity in ownedEntities)
            {
                var blueprints = ownedEntity.Elements("BlueprintID");
                foreach (var blueprint in blueprints)
                {
                    // The blueprint path is upper-cased before the comparison, so letter case in
                    // the file does not matter.
                    var path = blueprint.XPathSelectElement("iBlueprintLibrary-cAbsoluteBlueprintID/BlueprintID").Value.ToUpper();
                    if (path == @"RAILNETWORK\MARKERS\PLAYER SPAWN MARKER.XML")
                    {
                        playerSpawnElements.Add(ownedEntity);
                    }
                }
            }
            return playerSpawnElements;
        }

        public List<QDScenario> Read()
        {
            List<QDScenario> qds=new List<QDScenario>();
            if (this.XMLDocument!=null)
            {
                var playerSpawnElements = GetPlayerSpawnElements();
                foreach (var playerSpawn in playerSpawnElements)
                {
                    // Each of these lookups assumes the element exists; a spawn marker lacking one
                    // makes Value throw a NullReferenceException.
                    var spawnComponent = playerSpawn.XPathSelectElement("Component/Network-cSpawnPointComponent");
                    var name=spawnComponent.XPathSelectElement("FriendlyStartName").Value;
                    var destinations=spawnComponent.XPathSelectElements("Destination/Network-cSpawnPointDestination");
                    QDScenario qd=new QDScenario(){Name = name};
                    foreach (var dest in destinations)
                    {
                        QDDestination destination = new QDDestination();
                        XNamespace nPref = "http://www.kuju.com/TnT/2003/Delta";
                        // The id is an attribute in the Delta namespace, so it must be looked up
                        // with the namespace prefix.
                        destination.Id = dest.Attribute(nPref + "id").Value;
                        destination.Destination = dest.XPathSelectElement("EntityTargetName").Value;
                        destination.FriendlyName = dest.XPathSelectElement("FriendlyName ").Value;
                        destination.Via = dest.XPathSelectElement("AlwaysGoVia").Value == "1";
                        qd.AddDestination(destination);
                    }
                    qds.Add(qd);
                }
            }
            return qds;
        }

        private XDocument LoadDocument(string filePath)
        {
            // The regular expression removes characters outside the XML 1.0 allowed ranges, plus
            // any surrogate that is not part of a valid high-low pair. Valid surrogate pairs are
            // kept. Without this, XDocument.Parse would reject such files.
            return XDocument.Parse(Regex.Replace(File.ReadAllText(filePath, Encoding.UTF8), @"[^\u0009\u000A\u000D\u0020-\uD7FF\uE000-\uFFFD\uD800-\uDFFF]|[\uD800-\uDBFF](?![\uDC00-\uDFFF])|(?<![\uD800-\uDBFF])[\uDC00-\uDFFF]", string.Empty));
        }

        private void SaveDocument()
        {
            // Writes over the file the document was loaded from.
            string xmlOut = GetDocumentAsString(this.XMLDocument);
            File.WriteAllText(this._xmlFilePath, xmlOut);
        }

        /// <summary>
        /// Serializes through an XmlTextWriter into memory as UTF-8, then reads the bytes back into
        /// a string. The stream is rewound before reading, and the StreamReader consumes the byte
        /// order mark.
        /// </summary>
        private static string GetDocumentAsString(XDocument document)
        {
            MemoryStream msBuffer = new MemoryStream();
            using (XmlWriter twBuffered = new XmlTextWriter(msBuffer, Encoding.UTF8))
            {
                document.Save(twBuffered);
                twBuffered.Flush();

                using (var sr = new StreamReader(msBuffer))
                {
                    msBuffer.Seek(0, SeekOrigin.Begin);
                    return sr.ReadToEnd();
                }
            }
        }

        public bool Write(QDScenario scenario, out string error)
        {
            bool isSuccess=true;
            error = string.Empty;
            try
            {
                var playerSpawnElements = GetPlayerSpawnElements();
                // Only the first spawn marker whose start name equals the scenario name is
                // changed.
                var spawn = playerSpawnElements.FirstOrDefault(n => n.XPathSelectElement("Component/Network-cSpawnPointComponent/FriendlyStartName").Value == scenario.Name);
                if (spawn!=null)
                {
                    var destinationsElement = spawn.XPathSelectElement("Component/Network-cSpawnPointComponent/Destination");
                    // RemoveAll drops every child element and attribute of Destination before the
                    // new ones are added.
                    destinationsElement.RemoveAll();
                    // Destinations without an id get -1, -2 and so on in order. Example: ids "",
                    // "5", "" are written as "-1", "5", "-2".
                    int temporaryId = -1;
                    foreach (var destination in scenario.Destinations)
                    {
                        string id;
                        if (string.IsNullOrEmpty(destination.Id))
                        {
                            id = temporaryId.ToString();
                            temporaryId--;
                        }
                        else
                        {
                            id = destination.Id; 
                        }
                        var newElement = GetElementFromTemplate(id, destination.Destination, destination.FriendlyName, destination.Via);
                        destinationsElement.Add(newElement);
                    }
                    // The file is saved only when a matching spawn marker was found.
                    SaveDocument();
                }
                else
                {
                    isSuccess = false;
                    error = "Player Spawn point not found";
                }
            }
            catch (Exception ex)
            {
                isSuccess = false;
                error = ex.Message;
               
            }
            return isSuccess;
        }

        /// <summary>
        /// Renames the element and every element beneath it to their local names, dropping
        /// namespaces. Attributes are left as they are.
        /// </summary>
        private static void RemoveAllNamespaces(XElement element)
        {
            element.Name = element.Name.LocalName;
            foreach (XNode node in element.DescendantNodes())
            {
                XElement xElement = node as XElement;
                if (xElement != null)
                {
                    RemoveAllNamespaces(xElement);
                }
            }
        }

        /// <summary>
        /// The destination and friendly names are escaped with SecurityElement.Escape so characters
        /// such as &amp; and &lt; survive parsing. Via is written as "1" or "0". The Delta
        /// namespace is declared on the element so its d:id and d:type attributes resolve.
        /// </summary>
        public XElement GetElementFromTemplate(string id, string destination,string friendlyName, bool via)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<Network-cSpawnPointDestination d:id=\""+id+"\" xmlns:d=\"http://www.kuju.com/TnT/2003/Delta\">\r\n" +
        "<EntityTargetName d:type=\"cDeltaString\">"+SecurityElement.Escape(destination)+"</EntityTargetName>\r\n" +
        "<FriendlyName d:type=\"cDeltaString\">" + SecurityElement.Escape(friendlyName) + "</FriendlyName>\r\n" +
        "<AlwaysGoVia d:type=\"bool\">" + (via ? "1" : "0") + "</AlwaysGoVia>\r\n" +
        "</Network-cSpawnPointDestination>");
            return XElement.Parse(sb.ToString());
        }
    }
}
