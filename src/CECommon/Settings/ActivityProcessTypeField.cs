/*
 * Process type that refers to an extraction field by name. It appends ExtractionFieldName to the
 * base element and reads it back after the base has loaded. When optional is set and the element
 * is missing, the name becomes null.
 */
using System.Xml;

namespace CECommon.Settings
{
    [Serializable]
    public class ActivityProcessTypeField : ActivityProcessType
    {
        public string ExtractionFieldName { get; set; }

        public override XmlElement SaveToXml(XmlDocument xml)
        {
            XmlElement xnMain = base.SaveToXml(xml);

            XmlElement xnExtractionFieldName = xml.CreateElement("ExtractionFieldName");
            xnExtractionFieldName.InnerText = ExtractionFieldName;
            xnMain.AppendChild(xnExtractionFieldName);

            return xnMain;
        }

        public override ActivityProcessType LoadFromXml(XmlNode xnMain, bool optional)
        {
            base.LoadFromXml(xnMain, optional);

            ExtractionFieldName = SettingsLoader.LoadString(xnMain, "ExtractionFieldName", optional);

            return this;
        }
    }
}
