/*
 * Adds a minimum confidence to a locator-based process type, so the saved element holds LocatorId
 * followed by MinConfidence. The number is written and parsed with the invariant culture, so
 * "0.75" reads the same under any locale. A missing optional element gives 0, and malformed text
 * throws.
 */
using System.Globalization;
using System.Xml;

namespace CECommon.Settings
{
    [Serializable]
    public abstract class ActivityProcessTypeClassifier : ActivityProcessTypeLocator
    {
        public double MinConfidence { get; set; }

        public override XmlElement SaveToXml(XmlDocument xml)
        {
            XmlElement xnMain = base.SaveToXml(xml);

            XmlElement xnMinConfidence = xml.CreateElement("MinConfidence");
            xnMinConfidence.InnerText = MinConfidence.ToString(CultureInfo.InvariantCulture);
            xnMain.AppendChild(xnMinConfidence);

            return xnMain;
        }

        public override ActivityProcessType LoadFromXml(XmlNode xnMain, bool optional)
        {
            base.LoadFromXml(xnMain, optional);

            MinConfidence = Convert.ToDouble(SettingsLoader.LoadString(xnMain, "MinConfidence", optional), CultureInfo.InvariantCulture);

            return this;
        }
    }
}
