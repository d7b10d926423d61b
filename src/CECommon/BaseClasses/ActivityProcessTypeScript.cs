/*
 * Activity process type that also names a script class. It appends a ScriptClass child to the
 * element the base class produces, and reads it back after the base has loaded. When optional is
 * set and the element is absent, ScriptClass becomes null.
 */
using System.Xml;
using CECommon.Settings;

namespace CECommon.BaseClasses
{
    [Serializable]
    public class ActivityProcessTypeScript : ActivityProcessType
    {
        public string ScriptClass { get; set; }

        public override XmlElement SaveToXml(XmlDocument xml)
        {
            XmlElement xnMain = base.SaveToXml(xml);

            XmlElement xnScriptClass = xml.CreateElement("ScriptClass");
            xnScriptClass.InnerText = ScriptClass;
            xnMain.AppendChild(xnScriptClass);

            return xnMain;
        }

        public override ActivityProcessType LoadFromXml(XmlNode xnMain, bool optional)
        {
            base.LoadFromXml(xnMain, optional);

            ScriptClass = SettingsLoader.LoadString(xnMain, "ScriptClass", optional);

            return this;
        }
    }
}
