/*
 * Base class for process types tied to one locator. Only LocatorId is saved; subclasses provide
 * the Locator object itself.
 */
using System.Xml;
using CECommon.Interfaces;

namespace CECommon.Settings
{
    [Serializable]
    public abstract class ActivityProcessTypeLocator : ActivityProcessType
    {
        /// <summary>
        /// Protected so that subclasses can read or set the id directly instead of going through
        /// LocatorId.
        /// </summary>
        protected Guid locatorId;

        public Guid LocatorId
        {
            get { return locatorId; }
            set { locatorId = value; }
        }

        public abstract ILocator Locator { get; set; }

        public ILocator StoredLocator { get; set; }

        public override XmlElement SaveToXml(XmlDocument xml)
        {
            XmlElement xnMain = base.SaveToXml(xml);

            XmlElement xnLocatorId = xml.CreateElement("LocatorId");
            xnLocatorId.InnerText = LocatorId.ToString();
            xnMain.AppendChild(xnLocatorId);

            return xnMain;
        }

        public override ActivityProcessType LoadFromXml(XmlNode xnMain, bool optional)
        {
            base.LoadFromXml(xnMain, optional);

            LocatorId = SettingsLoader.LoadGuid(xnMain, "LocatorId", optional);

            return this;
        }

        /// <summary>
        /// For copy and paste, the current Locator is kept in StoredLocator until UnStoreItems
        /// clears it; UpdateFromStored is not overridden here.
        /// </summary>
        public override void StoreItems()
        {
            StoredLocator = Locator;
        }

        public override void UnStoreItems()
        {
            StoredLocator = null;
        }
    }
}
