/*
 * Reads the text of a named child element and converts it. A missing child throws when optional is
 * false; when optional is true it gives null, false, 0 or Guid.Empty, depending on the type. Text
 * that is present but malformed throws from the parse call in either case.
 */
using System.Xml;

namespace CECommon.Settings
{
    public static class SettingsLoader
    {
        public static string LoadString(XmlNode node, string name, bool optional)
        {
            // The name is used as an XPath expression relative to node, so "Name" selects a direct
            // child element.
            XmlNode xnValue = node.SelectSingleNode(name);
            if (xnValue == null)
            {
                if (optional)
                {
                    return null;
                }
                throw new Exception("Settings element '" + name + "' is missing in '" + node.Name + "'");
            }
            return xnValue.InnerText;
        }

        public static bool LoadBoolean(XmlNode node, string name, bool optional)
        {
            string value = LoadString(node, name, optional);
            return value != null && bool.Parse(value);
        }

        public static int LoadInteger(XmlNode node, string name, bool optional)
        {
            string value = LoadString(node, name, optional);
            return value != null ? int.Parse(value) : 0;
        }

        public static Guid LoadGuid(XmlNode node, string name, bool optional)
        {
            string value = LoadString(node, name, optional);
            return value != null ? Guid.Parse(value) : Guid.Empty;
        }
    }
}
