/*
 * Classification type that carries an IndexInParent text value and an integer Step, and adds them
 * as child elements after the base XML when saving and reads them back when loading. A new
 * instance starts with IndexInParent "1" and Step 1.
 */
using CECommon;
using CECommon.Interfaces;
using CECommon.Settings;
using CEActExtraction.Settings;
using System;
using System.Xml;


namespace CEActClassification.Settings
{
    [Serializable]
    public class ClassificationTypeIndex : ActivityProcessType
    {
        public ClassificationTypeIndex()
        {
            IndexInParent = "1";
            Step = 1;
        }

        /// <summary>
        /// Kept as a string and written to XML verbatim, without numeric parsing here.
        /// </summary>
        public string IndexInParent { get; set; }
        public int Step { get; set; }

        public override XmlElement SaveToXml(XmlDocument xml)
        {
            XmlElement xnMain = base.SaveToXml(xml);

            XmlElement xnIndexInParent = xml.CreateElement("IndexInParent");
            xnIndexInParent.InnerText = IndexInParent;
            xnMain.AppendChild(xnIndexInParent);

            XmlElement xnStep = xml.CreateElement("Step");
            xnStep.InnerText = Step.ToString();
            xnMain.AppendChild(xnStep);

            return xnMain;
        }

        public override ActivityProcessType LoadFromXml(XmlNode xnMain, bool optional)
        {
            base.LoadFromXml(xnMain, optional);

            // Values from the loader replace the constructor defaults, including when an optional
            // element is absent.
            IndexInParent = SettingsLoader.LoadString(xnMain, "IndexInParent", optional);
            Step = SettingsLoader.LoadInteger(xnMain, "Step", optional);

            return this;
        }
    }
}
