/*
 * Reads and writes the named settings groups (ConfigElement) of VirtualCameraSettings.xml in the
 * application data folder, whose root element is VirtualCameraSettings with one child per group.
 * The file is its own: VirtualCameraConfig.xml beside it is ApplicationSettings' serialized form.
 * GetConfigElement reads the group from the file each time, or gives an empty group when the file
 * or the group is missing; Save replaces that one group in the file and keeps the others.
 */
using System.IO;
using System.Xml;

namespace VirtualCamera.UICore
{
    public class ConfigManager
    {
        private const string RootElementName = "VirtualCameraSettings";

        private static ConfigManager _instance;

        private readonly string _fileName = ApplicationSettings.AppDataFolder + @"\VirtualCameraSettings.xml";

        private ConfigManager()
        {
        }

        public static ConfigManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ConfigManager();
                }
                return _instance;
            }
        }

        public ConfigElement GetConfigElement(string elementName)
        {
            ConfigElement element = new ConfigElement(elementName);
            XmlNode node = LoadDocument().DocumentElement[elementName];
            if (node != null)
            {
                element.Load(new XmlNodeReader(node));
            }
            return element;
        }

        public void Save(ConfigElement element)
        {
            XmlDocument doc = LoadDocument();
            element.Save(doc);
            doc.Save(_fileName);
        }

        private XmlDocument LoadDocument()
        {
            XmlDocument doc = new XmlDocument();
            if (File.Exists(_fileName))
            {
                doc.Load(_fileName);
            }
            else
            {
                doc.AppendChild(doc.CreateElement(RootElementName));
            }
            return doc;
        }
    }
}
