/*
 * Shared base for settings profiles that carry an Id and a ProjectId and are stored as XML.
 * Subclasses implement their own SaveToXml and LoadFromXml and can call SaveBaseToXml and
 * LoadBaseToXml for the two shared Guids. The abstract Has and Replace members look up and rewrite
 * references to locators, formatters and validation rules by Guid.
 */
using System.Xml;
using CECommon.Interfaces;

namespace CECommon.Settings
{
    [Serializable]
    public abstract class SettingsProfile : ISettingsObject
    {
        public Guid Id { get; set; }
        public Guid ProjectId { get; set; }

        /// <summary>
        /// Appends Id and ProjectId as child elements to the element the caller created, then
        /// returns that same element so a subclass can keep appending to it.
        /// </summary>
        public XmlElement SaveBaseToXml(XmlDocument xml, XmlElement xnMain)
        {
            XmlElement xnId = xml.CreateElement("Id");
            xnId.InnerText = Id.ToString();
            xnMain.AppendChild(xnId);

            XmlElement xnProjectId = xml.CreateElement("ProjectId");
            xnProjectId.InnerText = ProjectId.ToString();
            xnMain.AppendChild(xnProjectId);

            return xnMain;
        }

        public void LoadBaseToXml(XmlNode xnMain)
        {
            Id = SettingsLoader.LoadGuid(xnMain, "Id", false);
            ProjectId = SettingsLoader.LoadGuid(xnMain, "ProjectId", false);
        }

        public abstract XmlElement SaveToXml(XmlDocument xml);
        public abstract ISettingsObject LoadFromXml(XmlNode xnMain, bool optional);
        public abstract List<ValidateResult> Validate();
        public abstract void UpdateFromStored(RulePasteLogic logic);
        public abstract void StoreItems();
        public abstract void UnStoreItems();
        public abstract bool HasLocatorId(Guid id);
        public abstract bool HasFormatterId(Guid id);
        public abstract bool HasValidationRuleId(Guid id);
        public abstract void ReplaceLocatorId(Guid oldId, Guid newId);
        public abstract void ReplaceFormatterId(Guid oldId, Guid newId);
        public abstract void ReplaceValidationRuleId(Guid oldId, Guid newId);
    }
}
