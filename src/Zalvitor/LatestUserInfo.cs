/*
 * Keeps the name and id of the last user in userinfo.xml in the persistent data folder. Load reads
 * the attributes of the file's User elements when the file exists and otherwise writes the current
 * values at once. Save rebuilds the whole document as a single User element under UserInfo, stored
 * as UTF-8.
 */
using UnityEngine;
using System.Linq;
using System.IO;
using System.Text;
using System.Xml;

using Common.IO;

namespace Zalvitor
{
    public class LatestUserInfo
    {
        private static string USERINFO_FILE = "userinfo.xml";

        public string Username = "Default (Not logged in)";
        public string UserId = "DefaultUser";

        public LatestUserInfo()
        {
            // The device identifier replaces the default id, and Load overrides it only when the
            // file has a UserId attribute.
            UserId = SystemInfo.deviceUniqueIdentifier;
        }

        public void Load()
        {
            string filePath = Application.persistentDataPath + '/' + USERINFO_FILE;

            if (File.Exists(filePath))
            {
                byte[] tempData = FileHandle.ReadAllBytes(filePath);
				// GetString and GetBytes neither add nor strip a byte-order mark; the constructor
				// flag only affects GetPreamble.
				UTF8Encoding utf8 = new UTF8Encoding(true);
				string xmlResult = utf8.GetString(tempData);

                ParseData(xmlResult);
            }
            else
            {
                // With no file yet, the starting values are written so that the next Load finds
                // one.
                Save();
            }
        }

        private void ParseData(string xmlData)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xmlData);

            XmlNodeList user = doc.GetElementsByTagName("User");
            // Each User element is read in order, so with several the last attribute seen wins,
            // and a missing attribute keeps the current value.
            foreach (XmlNode node in user)
            {
                if (node.Attributes["Username"] != null)
                {
                    Username = node.Attributes["Username"].InnerText;
                }
                if (node.Attributes["UserId"] != null)
                {
                    UserId = node.Attributes["UserId"].InnerText;
                }
            }
        }

        public void Save()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<UserInfo></UserInfo>");

            XmlNode userNode = doc.CreateNode(XmlNodeType.Element, "User", string.Empty);

            XmlAttribute usernameatt = doc.CreateAttribute("Username");
            usernameatt.InnerText = Username;
            userNode.Attributes.Append(usernameatt);

            XmlAttribute userIdAtt = doc.CreateAttribute("UserId");
            userIdAtt.InnerText = UserId;
            userNode.Attributes.Append(userIdAtt);

            XmlElement root = doc.DocumentElement;
            root.AppendChild(userNode);

            string filePath = Application.persistentDataPath + '/' + USERINFO_FILE;
            byte[] data = new System.Text.UTF8Encoding(true).GetBytes(doc.OuterXml);

			FileHandle.WriteAllBytes(filePath, data);
        }
    }
}
