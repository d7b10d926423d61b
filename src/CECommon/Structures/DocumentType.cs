/*
 * Models a tree of document types, each with its own fields and child types, and saves it to and
 * loads it from XML. LoadFromXml rebuilds the tree by recursion and links each child to its parent
 * by Id. Validate walks the tree top down, filling in each child's parent path strings while it
 * collects problems, so the paths are current only after Validate has run on the root. The Has and
 * Replace methods inspect or rewrite the Guids held by this type's own fields, not those of child
 * types.
 */
using System.Xml;
using CEActExtraction.Settings;
using CEActExtraction.Settings.ExtractionTypes;
using CEActValidation.Settings;
using CEActValidation.Settings.FieldFormatters;
using CEActValidation.Settings.ValidationRules;
using CECommon.Interfaces;
using CECommon.Settings;

namespace CECommon.Structures
{
    [Serializable]
    public class DocumentType
    {
        /// <summary>
        /// Each new instance gets a fresh Id and starts with empty lists, and DisplayName starts
        /// equal to Name.
        /// </summary>
        public DocumentType(string name)
        {
            Id = Guid.NewGuid();
            Name = name;
            DisplayName = name;
            DocumentTypes = new List<DocumentType>();
            DocumentTypeFields = new List<DocumentTypeField>();
            AssignedFields = new List<DocumentTypeField>();
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public Guid ParentId { get; set; }
        public string ParentPath { get; set; }
        public string ParentPathDisplay { get; set; }
        public List<DocumentType> DocumentTypes { get; set; }
        public List<DocumentTypeField> DocumentTypeFields { get; set; }
        public List<DocumentTypeField> AssignedFields { get; set; }

        /// <summary>
        /// Appends every descendant to the caller's list, depth first with each parent before its
        /// children; this type itself is not added and the list is not cleared.
        /// </summary>
        public void GetAllDocumentTypes(List<DocumentType> documentTypes)
        {
            foreach (DocumentType documentType in DocumentTypes)
            {
                documentTypes.Add(documentType);
                documentType.GetAllDocumentTypes(documentTypes);
            }
        }

        /// <summary>
        /// Adds one Id and label pair per descendant, with each label built from the names along
        /// its path. For example, with prefix "" a child Invoice is labeled Invoice, and its child
        /// Credit is labeled Invoice &gt; Credit.
        /// </summary>
        public void AddAllDocTypesHierarchy(List<KeyValuePair<Guid, string>> docDocTypes, string prefix)
        {
            foreach (DocumentType documentType in DocumentTypes)
            {
                docDocTypes.Add(new KeyValuePair<Guid, string>(documentType.Id, prefix + documentType.Name));
                documentType.AddAllDocTypesHierarchy(docDocTypes, prefix + documentType.Name + " > ");
            }
        }

        /// <summary>
        /// Writes Id, Name, DisplayName, the fields and the nested child types. ParentId, the
        /// parent paths and AssignedFields are not written; ParentId is restored from the nesting
        /// on load.
        /// </summary>
        public XmlElement SaveToXml(XmlDocument xml)
        {
            XmlElement xnMain = xml.CreateElement("DocumentType");

            XmlElement xnId = xml.CreateElement("Id");
            xnId.InnerText = Id.ToString();
            xnMain.AppendChild(xnId);

            XmlElement xnName = xml.CreateElement("Name");
            xnName.InnerText = Name;
            xnMain.AppendChild(xnName);

            XmlElement xnDisplayName = xml.CreateElement("DisplayName");
            xnDisplayName.InnerText = DisplayName;
            xnMain.AppendChild(xnDisplayName);

            XmlElement xnFields = xml.CreateElement("DocumentTypeFields");
            foreach (DocumentTypeField field in DocumentTypeFields)
            {
                xnFields.AppendChild(field.SaveToXml(xml));
            }
            xnMain.AppendChild(xnFields);

            XmlElement xnDocumentTypes = xml.CreateElement("DocumentTypes");
            foreach (DocumentType documentType in DocumentTypes)
            {
                xnDocumentTypes.AppendChild(documentType.SaveToXml(xml));
            }
            xnMain.AppendChild(xnDocumentTypes);

            return xnMain;
        }

        /// <summary>
        /// The two type parameters choose the concrete extraction and validation field classes
        /// created for each stored field. Both lists are cleared first, so loading into an existing
        /// instance replaces its contents rather than merging them. The optional flag is passed on
        /// to every nested load.
        /// </summary>
        public DocumentType LoadFromXml<TExtractionField, TValidationField>(XmlNode xnMain, bool optional)
            where TExtractionField : ExtractionField, new()
            where TValidationField : ValidationField, new()
        {
            Id = SettingsLoader.LoadGuid(xnMain, "Id", optional);
            Name = SettingsLoader.LoadString(xnMain, "Name", optional);
            DisplayName = SettingsLoader.LoadString(xnMain, "DisplayName", optional);

            DocumentTypeFields.Clear();
            foreach (XmlNode xnField in xnMain.SelectNodes("DocumentTypeFields/DocumentTypeField"))
            {
                DocumentTypeFields.Add(new DocumentTypeField(new TExtractionField(), new TValidationField()).LoadFromXml(xnField, optional));
            }

            DocumentTypes.Clear();
            foreach (XmlNode xnDocumentType in xnMain.SelectNodes("DocumentTypes/DocumentType"))
            {
                // Children load by recursion, and the empty name given here is overwritten by the
                // stored one.
                DocumentType documentType = new DocumentType("").LoadFromXml<TExtractionField, TValidationField>(xnDocumentType, optional);
                documentType.ParentId = Id;
                DocumentTypes.Add(documentType);
            }

            return this;
        }

        /// <summary>
        /// A Guid equal to default means the reference is unset and is not checked. A set Guid must
        /// resolve in its collection, or an error naming the field is added.
        /// </summary>
        public List<ValidateResult> Validate()
        {
            List<ValidateResult> vr = new List<ValidateResult>();

            if (string.IsNullOrWhiteSpace(Name)) vr.Add(new ValidateResult("Document type has no name"));

            foreach (DocumentTypeField field in DocumentTypeFields)
            {
                if (field.ExtractionField.LocatorId != default(Guid) && LocatorsCollection.GetItem(field.ExtractionField.LocatorId) == null)
                    vr.Add(new ValidateResult("Field " + field.Name + " locator was set but does not exist"));
                if (field.ValidationField.FormatterId != default(Guid) && FieldFormattersCollection.GetItem(field.ValidationField.FormatterId) == null)
                    vr.Add(new ValidateResult("Field " + field.Name + " formatter was set but does not exist"));
                if (field.ValidationField.ValidationRuleId != default(Guid) && ValidationRulesCollection.GetItem(field.ValidationField.ValidationRuleId) == null)
                    vr.Add(new ValidateResult("Field " + field.Name + " validation rule was set but does not exist"));
            }

            foreach (DocumentType documentType in DocumentTypes)
            {
                // The child's parent links are assigned before recursing. A root named A with no
                // ParentPath gives its child ParentPath A and its grandchild A > B, and the
                // display path is built the same way from DisplayName.
                documentType.ParentId = Id;
                documentType.ParentPath = string.IsNullOrEmpty(ParentPath) ? Name : ParentPath + " > " + Name;
                documentType.ParentPathDisplay = string.IsNullOrEmpty(ParentPathDisplay) ? DisplayName : ParentPathDisplay + " > " + DisplayName;
                vr.AddRange(documentType.Validate());
            }

            return vr;
        }

        public bool HasLocatorId(Guid id)
        {
            return DocumentTypeFields.Any(p => p.ExtractionField.LocatorId == id);
        }

        public bool HasFormatterId(Guid id)
        {
            return DocumentTypeFields.Any(p => p.ValidationField.FormatterId == id);
        }

        public bool HasValidationRuleId(Guid id)
        {
            return DocumentTypeFields.Any(p => p.ValidationField.ValidationRuleId == id);
        }

        /// <summary>
        /// ToList materializes the matches so that List.ForEach can assign the new Guid to each
        /// one; fields of child types are left unchanged.
        /// </summary>
        public void ReplaceLocatorId(Guid oldId, Guid newId)
        {
            DocumentTypeFields.Where(p => p.ExtractionField.LocatorId == oldId).ToList().ForEach(p => p.ExtractionField.LocatorId = newId);
        }

        public void ReplaceFormatterId(Guid oldId, Guid newId)
        {
            DocumentTypeFields.Where(p => p.ValidationField.FormatterId == oldId).ToList().ForEach(p => p.ValidationField.FormatterId = newId);
        }

        public void ReplaceValidationRuleId(Guid oldId, Guid newId)
        {
            DocumentTypeFields.Where(p => p.ValidationField.ValidationRuleId == oldId).ToList().ForEach(p => p.ValidationField.ValidationRuleId = newId);
        }
    }
}
