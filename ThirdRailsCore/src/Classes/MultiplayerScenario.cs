/*
 * Changes which service the player drives in an existing scenario by editing two XML files in its
 * folder. SwitchPlayer first backs up the properties file and the binary file. It then marks the
 * driver entries in the properties XML, sets the start time if one is given, and does the same
 * driver marking in the scenario XML. The second edit runs only if the first succeeded. Both edits
 * rewrite their file through Save as UTF-8 without a byte order mark.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using ThirdRailsCore.Helpers;

namespace ThirdRailsCore.Classes
{
    public class MultiplayerScenario
    {
        public MultiplayerScenario(Scenario scenario, string scenarioXMLFile = "")
        {
            this.Scenario = scenario;
            // With no explicit path given, the scenario XML is taken as Scenario.xml in the
            // scenario folder.
            if (string.IsNullOrEmpty(scenarioXMLFile))
            {
                ScenarioXMLFile = Path.Combine(this.Scenario.ScenarioFilePath, "Scenario.xml");
            }
            else
            {
                ScenarioXMLFile = scenarioXMLFile;
            }
        }

        private Scenario Scenario { get; set; }

        private string ScenarioPath { get { return this.Scenario.ScenarioFilePath; } }

        public string ScenarioBinFile
        {
            get
            {
                return Path.Combine(this.Scenario.ScenarioFilePath, "Scenario.bin");
            }
        }

        public string ScenarioXMLFile { get; set; }

        public string ScenarioPropertiesXMLFile
        {
            get
            {
                return Path.Combine(this.Scenario.ScenarioFilePath, "ScenarioProperties.xml");
            }
        }

        /// <summary>
        /// Switch player. Provide start time in seconds to update.
        /// </summary>
        /// <param name="newPlayerServicename"></param>
        /// <param name="newStartTimeSeconds"></param>
        /// <returns></returns>
        public bool SwitchPlayer(string newPlayerServicename, int newStartTimeSeconds, out string error)
        {
            error = string.Empty;
            // Exceptions from BackUp are not caught here, so a missing source file makes
            // SwitchPlayer throw instead of returning false.
            BackUp();
            var result = SwitchScenarioPropertiesXML(newPlayerServicename, newStartTimeSeconds, out error);
            // The scenario XML is edited only after the properties file succeeded; if that later
            // step fails, the properties file stays changed.
            if (result)
            {
                result = SwitchScenarioBinFile(newPlayerServicename, out error);
            }
            return result;
        }

        private bool SwitchScenarioPropertiesXML(string newPlayerServicename, int newStartTimeSeconds, out string error)
        {
            error = string.Empty;
            try
            {
                var doc = new XmlDocument();
                doc.Load(this.ScenarioPropertiesXMLFile);

                // With no FrontEndDriverList element, nothing is edited or saved, yet the method
                // still returns true.
                var driverListElement = doc.DocumentElement.SelectNodes("//FrontEndDriverList");
                if (driverListElement.Count > 0)
                {
                    foreach (XmlElement child in driverListElement[0].SelectNodes("sDriverFrontEndDetails"))
                    {
                        SetPlayerDriver(child, newPlayerServicename);
                    }
                    // A start time of zero or less leaves the existing StartTime untouched.
                    if (newStartTimeSeconds > 0)
                    {
                        // The path begins with "//", so it searches the whole document from the
                        // root rather than under the driver list.
                        var timeElement = driverListElement[0].SelectSingleNode("//cScenarioProperties/StartTime");
                        if (timeElement != null)
                        {
                            timeElement.InnerText = newStartTimeSeconds.ToString();
                        }
                    }
                    Save(doc, this.ScenarioPropertiesXMLFile);
                }
                return true;
            }
            catch (Exception ex)
            {
                // The message is appended to the error text, which is empty at this point.
                error = error + ex.Message;
                return false;
            }
        }

        private void BackUp()
        {
            // A backup is made only when none exists yet, so the first untouched copy survives
            // repeated switches.
            var backupFileName = this.ScenarioPropertiesXMLFile + ".3r.bak";
            var binBackupFileName = this.ScenarioBinFile + ".3r.bak";
            if (!File.Exists(backupFileName))
            {
                File.Copy(this.ScenarioPropertiesXMLFile, backupFileName);
            }
            if (!File.Exists(binBackupFileName))
            {
                File.Copy(this.ScenarioBinFile, binBackupFileName);
            }
        }

        private void SetPlayerDriver(XmlElement element, string newPlayerServicename)
        {
            // Every driver whose ServiceName equals the new name gets "1" and all others get "0".
            // If several entries share that name, each is marked as player.
            var newValue = XMLHelper.GetLocalizedString(element, "ServiceName") == newPlayerServicename ? "1" : "0";
            XMLHelper.SetValueToNode(element, "PlayerDriver", newValue);
        }

        /// <summary>
        /// Despite the method name, this edits ScenarioXMLFile; only the first Record element's
        /// cConsist drivers are updated.
        /// </summary>
        private bool SwitchScenarioBinFile(string newPlayerServicename, out string error)
        {
            error = string.Empty;
            try
            {
                var doc = new XmlDocument();
                doc.Load(this.ScenarioXMLFile);

                var recordElement = doc.DocumentElement.SelectNodes("//Record");
                if (recordElement.Count > 0)
                {
                    foreach (XmlElement child in recordElement[0].SelectNodes("cConsist/Driver/cDriver"))
                    {
                        SetPlayerDriver(child, newPlayerServicename);
                    }
                    Save(doc, this.ScenarioXMLFile);
                }
                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// XML save with No BOM
        /// </summary>
        public static void Save(XmlDocument doc, string targetFileName)
        {
            var settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(false);
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(targetFileName, settings))
            {
                doc.Save(writer);
            }
        }
    }
}
