/*
 * Describes one field to extract: its name, the id of the locator that finds it, an optional
 * locator field reference and two enum settings. It also converts the field to and from an XML
 * element. Saving writes Name, LocatorId, the LocatorField pair when one is set, and both enums.
 * Loading reads the same children back, so the element names must match on both sides.
 */
using System.Xml;
using CEActExtraction.Settings.ExtractionTypes;
using CECommon.Settings;

namespace CEActExtraction.Settings
{
    [Serializable]
    public class ExtractionField
    {
        public string Name { get; set; }
        public Guid LocatorId { get; set; }
        public LocatorField LocatorField { get; set; }
        public FieldTypes FieldType { get; set; }
        /// <summary>
        /// Set only through SetSearchType or LoadFromXml.
        /// </summary>
        public SearchTypes SearchType { get; private set; }

        public void SetSearchType(SearchTypes searchType)
        {
            SearchType = searchType;
        }

        public XmlElement SaveToXml(XmlDocument xml)
        {
            XmlElement xnMain = xml.CreateElement("ExtractionField");

            XmlElement xnName = xml.CreateElement("Name");
            xnName.InnerText = Name;
            xnMain.AppendChild(xnName);

            XmlElement xnLocatorId = xml.CreateElement("LocatorId");
            xnLocatorId.InnerText = LocatorId.ToString();
            xnMain.AppendChild(xnLocatorId);

            if (LocatorField != null)
            {
                XmlElement xnLocatorField = xml.CreateElement("LocatorField");
                XmlElement xnId = xml.CreateElement("Id");
                xnId.InnerText = LocatorField.Id.ToString();
                xnLocatorField.AppendChild(xnId);
                XmlElement xnFieldName = xml.CreateElement("Name");
                xnFieldName.InnerText = LocatorField.Name;
                xnLocatorField.AppendChild(xnFieldName);
                xnMain.AppendChild(xnLocatorField);
            }

            XmlElement xnFieldType = xml.CreateElement("FieldType");
            // Enums are written as their integer value, for example FieldTypes.String as 0.
            xnFieldType.InnerText = ((int)FieldType).ToString();
            xnMain.AppendChild(xnFieldType);

            XmlElement xnSearchType = xml.CreateElement("SearchType");
            xnSearchType.InnerText = ((int)SearchType).ToString();
            xnMain.AppendChild(xnSearchType);

            return xnMain;
        }

        public ExtractionField LoadFromXml(XmlNode xnMain, bool optional)
        {
            Name = SettingsLoader.LoadString(xnMain, "Name", optional);
            LocatorId = SettingsLoader.LoadGuid(xnMain, "LocatorId", optional);

            XmlNode xnLocatorField = xnMain.SelectSingleNode("LocatorField");
            // Without a LocatorField element, the property keeps whatever value it had before
            // loading.
            if (xnLocatorField != null)
            {
                LocatorField = new LocatorField
                {
                    Id = SettingsLoader.LoadGuid(xnLocatorField, "Id", optional),
                    Name = SettingsLoader.LoadString(xnLocatorField, "Name", optional)
                };
            }

            // When optional is set and the element is missing, LoadInteger gives 0, which is the
            // first member of both enums.
            FieldType = (FieldTypes)SettingsLoader.LoadInteger(xnMain, "FieldType", optional);
            SearchType = (SearchTypes)SettingsLoader.LoadInteger(xnMain, "SearchType", optional);

            return this;
        }
    }
}
