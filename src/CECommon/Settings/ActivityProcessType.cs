/*
 * Base activity process type with no settings of its own: it saves an empty "ActivityProcessType"
 * element, loads nothing and returns no validation results. Subclasses call the base method first
 * and then append their own children, so every derived type shares that root element name.
 */
using System.Xml;
using CECommon.Interfaces;

namespace CECommon.Settings
{
    [Serializable]
    public class ActivityProcessType
    {
        public virtual XmlElement SaveToXml(XmlDocument xml)
        {
            return xml.CreateElement("ActivityProcessType");
        }

        public virtual ActivityProcessType LoadFromXml(XmlNode xnMain, bool optional)
        {
            return this;
        }

        public virtual List<ValidateResult> Validate()
        {
            return new List<ValidateResult>();
        }

        public virtual void StoreItems()
        {
        }

        public virtual void UnStoreItems()
        {
        }

        public virtual void UpdateFromStored(RulePasteLogic logic)
        {
        }
    }
}
