/*
 * A classification type that matches documents by a file name pattern held as a single string. The
 * pattern is saved and loaded as a Pattern element after the base fields. Validate checks only
 * that the string compiles as a .NET regular expression.
 */
using CECommon;
using CECommon.Interfaces;
using CECommon.Settings;
using CEActExtraction.Settings;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;


namespace CEActClassification.Settings
{
    [Serializable]
    public class ClassificationTypeFileName : ActivityProcessType
    {
        //Key for match of document

        public string Pattern { get; set; }

        public override XmlElement SaveToXml(XmlDocument xml)
        {
            XmlElement xnMain = base.SaveToXml(xml);
            
            XmlElement xnPattern = xml.CreateElement("Pattern");
            xnPattern.InnerText = Pattern;
            xnMain.AppendChild(xnPattern);

              return xnMain;
        }

        public override ActivityProcessType LoadFromXml(XmlNode xnMain, bool optional)
        {
            base.LoadFromXml(xnMain, optional);

            // Whatever LoadString returns is assigned directly, with no check. Syntax is checked
            // only in Validate.
            Pattern = SettingsLoader.LoadString(xnMain, "Pattern", optional);

            return this;
        }

        public override List<ValidateResult> Validate()
        {
            List<ValidateResult> vr = new List<ValidateResult>();

            try
            {
                // Constructing the Regex is enough to test the syntax. A null Pattern throws too,
                // and is reported the same way with the exception's message.
                new Regex(Pattern);
            }
            catch (Exception ex)
            {
                vr.Add(new ValidateResult("Classification type file name pattern is not valid: " + ex.Message));
            }
            return vr;
        }
    }
}
