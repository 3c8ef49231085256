/*
 * Holds the add-in's Doxygen settings, which are only the path to the generated HTML docs, and
 * reads and writes them as a small XML file with a DoxygenConfig root holding one DoxHtmlPath
 * element.
 */
using System.Xml;

namespace DoxygenBrowserAddin.Data
{
    public class DoxygenConfig
    {
        private string _strDoxHtmlPath;

        public DoxygenConfig()
        {
        }

        public bool Load(string strPath)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the file are not fetched.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(strPath);

            // If the element is missing the node is null and the next line throws, so Load either
            // returns true or throws.
            XmlNode node = xmlDoc.SelectSingleNode("/DoxygenConfig/DoxHtmlPath");
            
            DoxHtmlPath = node.InnerText;            

            return true;
        }

        public bool Save(string strPath)
        {
            // Builds a fresh document and overwrites any existing file at the path; like Load it
            // returns true or throws.
            XmlDocument xmlDoc = new XmlDocument();

            XmlElement xmlNodeDoxConfig = xmlDoc.CreateElement("DoxygenConfig");
            xmlDoc.AppendChild(xmlNodeDoxConfig);

            XmlElement xmlNodeDoxHtmlPath = xmlDoc.CreateElement("DoxHtmlPath");            
            xmlNodeDoxHtmlPath.InnerText = DoxHtmlPath;

            xmlNodeDoxConfig.AppendChild(xmlNodeDoxHtmlPath);

            xmlDoc.Save(strPath);
            return true;
        }


        public bool HasDoxHtmlPath
        {
            get
            {
                // False for null or empty; an empty saved element reads back as an empty string.
                return !string.IsNullOrEmpty(DoxHtmlPath);
            }
        }

        public string DoxHtmlPath
        {
            get { return _strDoxHtmlPath; }

            set { _strDoxHtmlPath = value; }
        }
    }
}
