/*
 * Classification type holding a single OriginTypes value, persisted to XML as the enum's integer
 * value and cast back from that integer on load.
 */
using System;
using System.Xml;

using CECommon;
using CECommon.Interfaces;
using CECommon.Settings;
using CECommon.Structures;
using CEActExtraction.Settings;


namespace CEActClassification.Settings
{
    [Serializable]
    public class ClassificationTypeOrigin : ActivityProcessType
    {
        public ClassificationTypeOrigin()
        {
            
        }

        public OriginTypes OriginType { get; set; }

        public override XmlElement SaveToXml(XmlDocument xml)
        {
            XmlElement xnMain = base.SaveToXml(xml);

            XmlElement xnOriginType = xml.CreateElement("OriginType");
            // The numeric value is written, not the member name, so reordering or renumbering enum
            // members changes how saved files read back.
            xnOriginType.InnerText = ((int)OriginType).ToString();
            xnMain.AppendChild(xnOriginType);

            return xnMain;
        }

        public override ActivityProcessType LoadFromXml(XmlNode xnMain, bool optional)
        {
            base.LoadFromXml(xnMain, optional);

            // The cast succeeds even for an integer with no matching OriginTypes member.
            OriginType = (OriginTypes)SettingsLoader.LoadInteger(xnMain, "OriginType", optional);

            return this;
        }

    }
}
