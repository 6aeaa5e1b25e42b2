/*
 * Keeps the maximum skill and power levels and the graphics quality level, and persists them as a
 * small XML file in the application's persistent data folder. Load parses that file if present and
 * otherwise writes the defaults through Save. ParseData rejects a file whose Version attributes
 * differ from the current pair, and applies a read quality level at once through Game.Instance.
 * ParseHttpData sets only the two maxima from tab-separated text and does not save them.
 */
using UnityEngine;
using System.Linq;
using System.IO;
using System.Text;
using System.Xml;

using Common.IO;

namespace Zalvitor
{
    public class GameConfiguration
    {
        /// <summary>
        /// Version pair written by Save and required by ParseData; a file with any other value is
        /// ignored.
        /// </summary>
        private int CURRENT_MAJOR_XMLVERSION = 0;
        private int CURRENT_MINOR_XMLVERSION = 1;

        private int maxSkillLevel = 100;
        private int maxPowerLevel = 100;
        public QualityLevel.Level qualityLevel = QualityLevel.Level.EMed;

        public GameConfiguration()
        {
        }

        private static string GAMECONFIGURATION_FILE = "gameconfigs.xml";

        /// <summary>
        /// Expects exactly two tab-separated numbers, e.g. "80\t60" sets max skill 80 and max power
        /// 60; any other field count returns false, and non-numeric or out-of-range text makes
        /// Convert.ToInt16 throw.
        /// </summary>
        public bool ParseHttpData(string msg)
        {
            string[] data = msg.Split('\t');
            if (data.Length != 2)
            {
                return false;
            }

            maxSkillLevel = System.Convert.ToInt16(data[0]);
            maxPowerLevel = System.Convert.ToInt16(data[1]);
            return true;
        }

        public bool ParseData(string xmlData)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external resources referenced by the XML are not fetched.
            doc.XmlResolver = null;
            doc.LoadXml(xmlData);

            XmlNodeList version = doc.GetElementsByTagName("Version");
            int major = 0;
            int minor = 1;
            // Minor is checked before Major, and a mismatch returns before any Config value is
            // read; a file without Version attributes passes.
            foreach (XmlNode node in version)
            {
                if (node.Attributes["Minor"] != null)
                {
                    minor = System.Convert.ToInt16(node.Attributes["Minor"].InnerText);
                    if (minor != CURRENT_MINOR_XMLVERSION)
                    {
                        return false;
                    }
                }

                if (node.Attributes["Major"] != null)
                {
                    major = System.Convert.ToInt16(node.Attributes["Major"].InnerText);
                    if (major != CURRENT_MAJOR_XMLVERSION)
                    {
                        return false;
                    }
                }
            }

            XmlNodeList config = doc.GetElementsByTagName("Config");
            foreach (XmlNode node in config)
            {
                if (node.Attributes["MaxSkillLevel"] != null)
                {
                    maxSkillLevel = System.Convert.ToInt16(node.Attributes["MaxSkillLevel"].InnerText);
                }
                if (node.Attributes["MaxPowerLevel"] != null)
                {
                    maxPowerLevel = System.Convert.ToInt16(node.Attributes["MaxPowerLevel"].InnerText);
                }
                // The quality value is stored as the enum's integer and applied immediately, so
                // loading the file also changes Unity's quality setting.
                if (node.Attributes["QualityLevel"] != null)
                {
                    qualityLevel = (QualityLevel.Level) System.Convert.ToInt16(node.Attributes["QualityLevel"].InnerText);
                    Game.Instance.ApplyQualityLevel((int)qualityLevel);
                }
            }
            return true;
        }

        /// <summary>
        /// Builds &lt;GameConfig&gt; with a Version element (Major, Minor) and a Config element
        /// (MaxSkillLevel, MaxPowerLevel, QualityLevel as its integer) and overwrites the file.
        /// </summary>
        public void Save()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<GameConfig></GameConfig>");

            XmlNode versionNode = doc.CreateNode(XmlNodeType.Element, "Version", string.Empty);

            XmlAttribute majorAtt = doc.CreateAttribute("Major");
            majorAtt.InnerText = CURRENT_MAJOR_XMLVERSION.ToString();
            versionNode.Attributes.Append(majorAtt);

            XmlAttribute minorAtt = doc.CreateAttribute("Minor");
            minorAtt.InnerText = CURRENT_MINOR_XMLVERSION.ToString();
            versionNode.Attributes.Append(minorAtt);

            XmlNode configNode = doc.CreateNode(XmlNodeType.Element, "Config", string.Empty);

            XmlAttribute maxSkillAtt = doc.CreateAttribute("MaxSkillLevel");
            maxSkillAtt.InnerText = maxSkillLevel.ToString();
            configNode.Attributes.Append(maxSkillAtt);

            XmlAttribute maxPowerAtt = doc.CreateAttribute("MaxPowerLevel");
            maxPowerAtt.InnerText = maxPowerLevel.ToString();
            configNode.Attributes.Append(maxPowerAtt);

            XmlAttribute qualityLevelAtt = doc.CreateAttribute("QualityLevel");
            qualityLevelAtt.InnerText = ((int)qualityLevel).ToString();
            configNode.Attributes.Append(qualityLevelAtt);

            XmlElement root = doc.DocumentElement;
            root.AppendChild(versionNode);
            root.AppendChild(configNode);

            string filePath = Application.persistentDataPath + '/' + GAMECONFIGURATION_FILE;
            byte[] data = new System.Text.UTF8Encoding(true).GetBytes(doc.OuterXml);

			FileHandle.WriteAllBytes(filePath, data);
        }

        public void Load()
        {
            string filePath = Application.persistentDataPath + '/' + GAMECONFIGURATION_FILE;

            if (File.Exists(filePath))
            {
				byte[] tempData = FileHandle.ReadAllBytes(filePath);
				UTF8Encoding utf8 = new UTF8Encoding(true);
				string xmlResult = utf8.GetString(tempData);

                // The result of ParseData is not checked, so a version mismatch leaves the current
                // values in place.
                ParseData(xmlResult);
            }
            else
            {
                // With no file yet, the defaults are written, so the next Load finds one.
                Save();
            }
        }
    }
}
