/*
 * Holds a classification settings profile made of top-level document types, classification
 * patterns and a multiple-match flag. SaveToXml and LoadFromXml write and read these as the
 * AllowMultipleMatches, DocumentTypes and Patterns child elements, after the base profile values.
 * Validate, the Has*Id checks and the Replace*Id methods cover both the patterns and the flattened
 * list built by DocumentTypesAll. StoreItems, UnStoreItems and UpdateFromStored are passed only to
 * the patterns, not to the document types.
 */
using CECommon;
using CECommon.Interfaces;
using CECommon.Settings;
using CECommon.Structures;
using CEActExtraction.Settings;
using CEActValidation.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;


namespace CEActClassification.Settings
{
    [Serializable]
    public class ClassificationSettings : SettingsProfile
    {
        /// <summary>
        /// Both lists start empty, so LoadFromXml can call Clear on them and every loop here can
        /// run without a null check.
        /// </summary>
        public ClassificationSettings()
        {
            DocumentTypes = new List<DocumentType>();
            Patterns = new List<ClassificationPattern>();
        }

        private List<DocumentType> documentTypes;

        public List<DocumentType> DocumentTypes
        {
            get { return documentTypes; }
            set { documentTypes = value; }
        }

        /// <summary>
        /// Builds a new list on every read. Each top-level type is added first and is then handed
        /// the list through GetAllDocumentTypes so it can append more entries. Changing the
        /// returned list does not change DocumentTypes.
        /// </summary>
        public List<DocumentType> DocumentTypesAll
        {
            get
            {
                List<DocumentType> allDocumentTypes = new List<DocumentType>();
                foreach (DocumentType documentType in DocumentTypes)
                {
                    allDocumentTypes.Add(documentType);
                    documentType.GetAllDocumentTypes(allDocumentTypes);
                }

                return allDocumentTypes;
            }
        }

        /// <summary>
        /// Pairs each id with a display name. A top-level type named Invoice is added as plain
        /// "Invoice", and "Invoice &gt; " is handed to AddAllDocTypesHierarchy as the prefix.
        /// </summary>
        public List<KeyValuePair<Guid, string>> DocumentTypesAllWithHierarchy
        {
            get
            {
                List<KeyValuePair<Guid, string>> docTypesWithHierarchy = new List<KeyValuePair<Guid, string>>();
                foreach (DocumentType documentType in DocumentTypes)
                {
                    docTypesWithHierarchy.Add(new KeyValuePair<Guid, string>(documentType.Id, documentType.Name));
                    documentType.AddAllDocTypesHierarchy(docTypesWithHierarchy, documentType.Name + " > ");
                }

                return docTypesWithHierarchy;
            }
        }

        public List<ClassificationPattern> Patterns { get; set; }

        public bool AllowMultipleMatches { get; set; }



        public override XmlElement SaveToXml(XmlDocument xml)
        {
            // The element is named after the runtime type's full name, so a derived profile is
            // written under its own type name.
            XmlElement xnMain = xml.CreateElement(GetType().FullName);
            xnMain = SaveBaseToXml(xml, xnMain);
            

            XmlElement xnAllowMultipleMatches = xml.CreateElement("AllowMultipleMatches");
            xnAllowMultipleMatches.InnerText = AllowMultipleMatches.ToString();
            xnMain.AppendChild(xnAllowMultipleMatches);

            XmlElement xnDocumentTypes = xml.CreateElement("DocumentTypes");
            foreach (DocumentType documentType in DocumentTypes)
            {
                xnDocumentTypes.AppendChild(documentType.SaveToXml(xml));
            }
            xnMain.AppendChild(xnDocumentTypes);

            XmlElement xnPatterns = xml.CreateElement("Patterns");
            foreach (ClassificationPattern pattern in Patterns)
            {
                xnPatterns.AppendChild(pattern.SaveToXml(xml));
            }
            xnMain.AppendChild(xnPatterns);

            return xnMain;
        }

        public override ISettingsObject LoadFromXml(XmlNode xnMain, bool optional)
        {
            LoadBaseToXml(xnMain);

            AllowMultipleMatches = SettingsLoader.LoadBoolean(xnMain, "AllowMultipleMatches", optional);

            XmlNodeList documentTypesNodes = xnMain.SelectNodes("DocumentTypes/DocumentType");
            // Clearing first makes a reload replace the current document types instead of
            // appending to them.
            DocumentTypes.Clear();
            foreach (XmlNode xnDocumentType in documentTypesNodes)
            {
                // Each node is loaded into a fresh DocumentType, with ExtractionField and
                // ValidationField as the field types.
                DocumentTypes.Add(new DocumentType("").LoadFromXml<ExtractionField, ValidationField>(xnDocumentType, optional));
            }

            // Only ClassificationPattern elements directly under Patterns are read. Other child
            // elements are ignored.
            XmlNodeList patternNodes = xnMain.SelectNodes("Patterns/ClassificationPattern");
            Patterns.Clear();
            foreach (XmlNode xnPattern in patternNodes)
            {
                Patterns.Add(new ClassificationPattern().LoadFromXml(xnPattern, optional) as ClassificationPattern);
            }

            return this;
        }

        public override List<ValidateResult> Validate()
        {
            List<ValidateResult> vr = new List<ValidateResult>();

            foreach (DocumentType documentType in DocumentTypes)
            {
                // Top-level types get an empty parent path, an empty display path and an empty
                // Guid before they validate, so none of them carries a parent from an earlier run.
                documentType.ParentPath = "";
                documentType.ParentPathDisplay = "";
                documentType.ParentId = default(Guid);
                foreach (ValidateResult valRes in documentType.Validate())
                {
                    // Prefixes each message with the type name, so "Invoice" with "no fields"
                    // becomes "Invoice: no fields".
                    valRes.ErrString = documentType.Name + ": " + valRes.ErrString;
                    vr.Add(valRes);
                }
            }

            // The ids of every type in the flattened list are the allowed set that each pattern
            // checks its references against.
            List<Guid> validLocatorIds = DocumentTypesAll.Select(p => p.Id).ToList();

            foreach (ClassificationPattern pattern in Patterns)
            {
                foreach (ValidateResult valRes in pattern.Validate(validLocatorIds))
                {
                    valRes.ErrString = pattern.PatternTypeString + ": " + valRes.ErrString;
                    vr.Add(valRes);
                }
            }

            return vr;
        }

        /// <summary>
        /// Only the patterns restore stored items; the document types are not visited.
        /// </summary>
        public override void UpdateFromStored(RulePasteLogic logic)
        {
            foreach (ClassificationPattern pattern in Patterns)
            {
                pattern.UpdateFromStored(logic);
            }

        }

        public override void StoreItems()
        {
            foreach (ClassificationPattern pattern in Patterns)
            {
                pattern.StoreItems();
            }
        }

        public override void UnStoreItems()
        {
            foreach (ClassificationPattern pattern in Patterns)
            {
                pattern.UnStoreItems();
            }
        }

        public override bool HasLocatorId(Guid id)
        {
            // Short-circuits: DocumentTypesAll is built only when no pattern holds the id.
            return Patterns.Any(p => p.HasLocatorId(id)) || DocumentTypesAll.Any(p => p.HasLocatorId(id));
        }

        public override bool HasFormatterId(Guid id)
        {
            return Patterns.Any(p => p.HasFormatterId(id)) || DocumentTypesAll.Any(p => p.HasFormatterId(id));
        }

        public override bool HasValidationRuleId(Guid id)
        {
            return Patterns.Any(p => p.HasValidationRuleId(id)) || DocumentTypesAll.Any(p => p.HasValidationRuleId(id));
        }

        public override void ReplaceLocatorId(Guid oldId, Guid newId)
        {
            // Unlike the Has checks, both the patterns and every flattened document type are
            // always visited.
            Patterns.ForEach(p => p.ReplaceLocatorId(oldId, newId));
            DocumentTypesAll.ForEach(p => p.ReplaceLocatorId(oldId, newId));
        }

        public override void ReplaceFormatterId(Guid oldId, Guid newId)
        {
            Patterns.ForEach(p => p.ReplaceFormatterId(oldId, newId));
            DocumentTypesAll.ForEach(p => p.ReplaceFormatterId(oldId, newId));
        }

        public override void ReplaceValidationRuleId(Guid oldId, Guid newId)
        {
            Patterns.ForEach(p => p.ReplaceValidationRuleId(oldId, newId));
            DocumentTypesAll.ForEach(p => p.ReplaceValidationRuleId(oldId, newId));
        }
    }
}
