/*
 * Pairs one extraction field with one validation field under a single Id and name, and saves or
 * loads both as one DocumentTypeField element.
 */
using System.Xml;
using CEActExtraction.Settings;
using CEActValidation.Settings;
using CECommon.Settings;

namespace CECommon.Structures
{
    [Serializable]
    public class DocumentTypeField
    {
        public DocumentTypeField(ExtractionField extractionField, ValidationField validationField)
        {
            Id = Guid.NewGuid();
            ExtractionField = extractionField;
            ValidationField = validationField;
        }

        public Guid Id { get; set; }

        /// <summary>
        /// The name is read from the extraction field only, and setting it writes both parts so
        /// their names stay the same.
        /// </summary>
        public string Name
        {
            get { return ExtractionField.Name; }
            set
            {
                ExtractionField.Name = value;
                ValidationField.Name = value;
            }
        }

        public ExtractionField ExtractionField { get; set; }
        public ValidationField ValidationField { get; set; }

        public XmlElement SaveToXml(XmlDocument xml)
        {
            XmlElement xnMain = xml.CreateElement("DocumentTypeField");

            XmlElement xnId = xml.CreateElement("Id");
            xnId.InnerText = Id.ToString();
            xnMain.AppendChild(xnId);

            xnMain.AppendChild(ExtractionField.SaveToXml(xml));
            xnMain.AppendChild(ValidationField.SaveToXml(xml));

            return xnMain;
        }

        /// <summary>
        /// The stored Id replaces the one created in the constructor. Both parts are loaded in
        /// place from child elements named ExtractionField and ValidationField, so the instances
        /// passed to the constructor are kept.
        /// </summary>
        public DocumentTypeField LoadFromXml(XmlNode xnMain, bool optional)
        {
            Id = SettingsLoader.LoadGuid(xnMain, "Id", optional);
            ExtractionField.LoadFromXml(xnMain.SelectSingleNode("ExtractionField"), optional);
            ValidationField.LoadFromXml(xnMain.SelectSingleNode("ValidationField"), optional);

            return this;
        }
    }
}
