/*
 * Classification type that names a document type by Guid and flags whether the result is optional,
 * adding both as child elements after the base XML when saving and restoring them on load.
 */
using System;
using System.Xml;

using CECommon;
using CECommon.Interfaces;
using CECommon.Settings;
using CEActExtraction.Settings;


namespace CEActClassification.Settings
{
    [Serializable]
    public class ClassificationTypeResult : ActivityProcessType
    {
        public ClassificationTypeResult()
        {
            
        }

        /// <summary>
        /// Stored only as a Guid; nothing here checks that a document type with this id exists.
        /// </summary>
        public Guid DocumentTypeId { get; set; }
        public bool IsOptionalResult { get; set; }

        public override XmlElement SaveToXml(XmlDocument xml)
        {
            XmlElement xnMain = base.SaveToXml(xml);

            XmlElement xnDocumentTypeId = xml.CreateElement("DocumentTypeId");
            xnDocumentTypeId.InnerText = DocumentTypeId.ToString();
            xnMain.AppendChild(xnDocumentTypeId);

            XmlElement xnIsOptionalResult = xml.CreateElement("IsOptionalResult");
            // bool.ToString writes "True" or "False".
            xnIsOptionalResult.InnerText = IsOptionalResult.ToString();
            xnMain.AppendChild(xnIsOptionalResult);

            return xnMain;
        }

        public override ActivityProcessType LoadFromXml(XmlNode xnMain, bool optional)
        {
            base.LoadFromXml(xnMain, optional);

            DocumentTypeId = SettingsLoader.LoadGuid(xnMain, "DocumentTypeId", optional);
            IsOptionalResult = SettingsLoader.LoadBoolean(xnMain, "IsOptionalResult", optional);

            return this;
        }

    }
}
