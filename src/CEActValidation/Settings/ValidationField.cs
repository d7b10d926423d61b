/*
 * Links one extracted field, by name, to a validation rule id and a formatter id. It saves and
 * loads those three values as the XML children Name, ValidationRuleId and FormatterId. The
 * validator finds the matching extraction result by comparing this name case-insensitively, then
 * resolves both ids in their global registries.
 */
using System.Xml;
using CECommon.Settings;

namespace CEActValidation.Settings
{
    [Serializable]
    public class ValidationField
    {
        public string Name { get; set; }
        public Guid ValidationRuleId { get; set; }
        public Guid FormatterId { get; set; }

        public XmlElement SaveToXml(XmlDocument xml)
        {
            XmlElement xnMain = xml.CreateElement("ValidationField");

            XmlElement xnName = xml.CreateElement("Name");
            xnName.InnerText = Name;
            xnMain.AppendChild(xnName);

            XmlElement xnValidationRuleId = xml.CreateElement("ValidationRuleId");
            xnValidationRuleId.InnerText = ValidationRuleId.ToString();
            xnMain.AppendChild(xnValidationRuleId);

            XmlElement xnFormatterId = xml.CreateElement("FormatterId");
            xnFormatterId.InnerText = FormatterId.ToString();
            xnMain.AppendChild(xnFormatterId);

            return xnMain;
        }

        public ValidationField LoadFromXml(XmlNode xnMain, bool optional)
        {
            Name = SettingsLoader.LoadString(xnMain, "Name", optional);
            ValidationRuleId = SettingsLoader.LoadGuid(xnMain, "ValidationRuleId", optional);
            // An id that is present but malformed throws a FormatException whether or not optional
            // is set.
            FormatterId = SettingsLoader.LoadGuid(xnMain, "FormatterId", optional);

            return this;
        }
    }
}
