/*
 * Classification settings for a single extraction field that can point at a validation rule and a
 * field formatter by Guid and round-trip those ids through XML. The ValidationRule and Formatter
 * getters prefer a captured stored instance and otherwise look the item up in the global
 * collections by id. The stored-item members support a capture/restore sequence: StoreItems
 * snapshots the referenced rule and formatter, UpdateFromStored registers them again under the
 * chosen paste logic, and UnStoreItems releases the snapshots. Validate reports ids that are set
 * but no longer resolve.
 */
using CECommon;
using CECommon.Interfaces;
using CECommon.Settings;
using CEActExtraction.Settings;
using CEActValidation.Settings;
using CEActValidation.Settings.FieldFormatters;
using CEActValidation.Settings.ValidationRules;
using System;
using System.Collections.Generic;
using System.Xml;


namespace CEActClassification.Settings
{
    [Serializable]
    public class ClassificationTypeField : ActivityProcessTypeField
    {
        /// <summary>
        /// Guid.Empty means no validation rule is referenced.
        /// </summary>
        private Guid validationRuleId = default(Guid);
        public Guid ValidationRuleId
        {
            get { return validationRuleId; }
            // Assigning Guid.Empty is ignored, so this setter can never clear the reference; only
            // setting ValidationRule to null does.
            set { if (value != default(Guid)) validationRuleId = value; }
        }
        public ValidationRuleBase ValidationRule
        {
            get
            {
                //Return stored instance if present
                if (StoredValidationRule != null) return StoredValidationRule;

                // Without a stored instance the rule is resolved on every read from the global
                // collection, so a deleted rule makes this return null while the id stays set.
                return validationRuleId != default(Guid) ? ValidationRulesCollection.GetItem(validationRuleId) : null;
            }
            set
            {
                // Only the id is kept; the instance passed in is not cached, and later reads go
                // through the lookup above.
                if (value != null) validationRuleId = value.Id; else validationRuleId = default(Guid);
            }
        }

        /// <summary>
        /// Guid.Empty means no formatter is referenced, mirroring validationRuleId.
        /// </summary>
        private Guid formatterId = default(Guid);
        public Guid FormatterId
        {
            get { return formatterId; }
            // As with ValidationRuleId, Guid.Empty is ignored here and clearing needs Formatter =
            // null.
            set { if (value != default(Guid)) formatterId = value; }
        }
        public FieldFormatterBase Formatter
        {
            get
            {
                if (StoredFieldFormatter != null) return StoredFieldFormatter;
                return formatterId != default(Guid) ? FieldFormattersCollection.GetItem(formatterId) : null;
            }
            set
            {
                if (value != null) formatterId = value.Id; else formatterId = default(Guid);
            }
        }

        /// <summary>
        /// Appends ValidationRuleId and FormatterId after the base elements, writing Guid.Empty's
        /// text when nothing is referenced.
        /// </summary>
        public override XmlElement SaveToXml(XmlDocument xml)
        {
            XmlElement xnMain = base.SaveToXml(xml);

            XmlElement xnValidationRuleId = xml.CreateElement("ValidationRuleId");
            xnValidationRuleId.InnerText = ValidationRuleId.ToString();
            xnMain.AppendChild(xnValidationRuleId);

            XmlElement xnFormatterId = xml.CreateElement("FormatterId");
            xnFormatterId.InnerText = FormatterId.ToString();
            xnMain.AppendChild(xnFormatterId);

            return xnMain;
        }

        public override ActivityProcessType LoadFromXml(XmlNode xnMain, bool optional)
        {
            base.LoadFromXml(xnMain, optional);

            // If the loader yields Guid.Empty the setter ignores it, so a missing or empty element
            // keeps whatever id the object already held.
            ValidationRuleId = SettingsLoader.LoadGuid(xnMain, "ValidationRuleId", optional);
            FormatterId = SettingsLoader.LoadGuid(xnMain, "FormatterId", optional);

            return this;
        }

        public override List<ValidateResult> Validate()
        {
            List<ValidateResult> vr = new List<ValidateResult>();

            // ExtractionFieldName is inherited; a null, empty or whitespace-only name is reported.
            if (string.IsNullOrWhiteSpace(ExtractionFieldName)) vr.Add(new ValidateResult("Extractionfield has no valid field set"));
            // Formatter returns the stored instance first, so while items are stored this check
            // passes even if the collection lacks the id.
            if (!FormatterId.Equals(default(Guid)) && Formatter == null) vr.Add(new ValidateResult("Extractionfield formatter was set but does not exist"));
            if (!ValidationRuleId.Equals(default(Guid)) && ValidationRule == null) vr.Add(new ValidateResult("Extractionfield validation rule was set but does not exist"));
            
            return vr;
        }


        #region Storage handling

        /// <summary>
        /// Snapshot of the referenced rule while a store/paste cycle is in progress; non-null
        /// values take precedence in the ValidationRule getter.
        /// </summary>
        internal ValidationRuleBase StoredValidationRule { get; set; }
        internal FieldFormatterBase StoredFieldFormatter { get; set; }

        /// <summary>
        /// The rule and formatter are resolved through their getters, so calling this twice reuses
        /// the snapshot already held; a dangling id stores nothing.
        /// </summary>
        public override void StoreItems()
        {
            //Init settings classes
            if (ValidationRule != null)
            {
                StoredValidationRule = ValidationRule;
                // The nested item is asked to store its own dependencies as well.
                StoredValidationRule.StoreItems();
            }

            if (Formatter != null)
            {
                StoredFieldFormatter = Formatter;
                StoredFieldFormatter.StoreItems();
            }
        }

        /// <summary>
        /// Releases nested stored data before dropping the snapshot so the getters fall back to id
        /// lookups again.
        /// </summary>
        public override void UnStoreItems()
        {
            if (StoredValidationRule != null)
            {
                StoredValidationRule.UnStoreItems();
                StoredValidationRule = null;
            }
            if (StoredFieldFormatter != null)
            {
                StoredFieldFormatter.UnStoreItems();
                StoredFieldFormatter = null;
            }
        }

        /// <summary>
        /// Does nothing for a part that has no snapshot, so StoreItems must run first.
        /// </summary>
        public override void UpdateFromStored(RulePasteLogic logic)
        {
            //Add to collection
            if (StoredValidationRule != null)
            {
                switch (logic)
                {
                    case (RulePasteLogic.New):
                        //Add with new GUID and update dependent extraction fields
                        ValidationRulesCollection.AddItemGlobal(StoredValidationRule, false);
                        // The id is read back after adding so the field follows whatever Id the
                        // rule carries once it is in the collection.
                        ValidationRuleId = StoredValidationRule.Id;
                        break;
                    case (RulePasteLogic.Copy):
                        //Add with another name (if required) but keep GUID
                        ValidationRulesCollection.AddItemGlobal(StoredValidationRule, true);
                        ValidationRuleId = StoredValidationRule.Id;
                        break;
                    case (RulePasteLogic.Overwrite):
                        // ValidationRuleId is left unchanged here, because the replaced rule keeps
                        // its Id.
                        ValidationRulesCollection.ReplaceItemGlobal(StoredValidationRule);
                        break;
                }

                // Runs after the rule is registered so its own dependencies are restored under the
                // same paste logic.
                StoredValidationRule.UpdateFromStored(logic);
            }

            //Add to collection
            if (StoredFieldFormatter != null)
            {
                switch (logic)
                {
                    case (RulePasteLogic.New):
                        //Add with new GUID and update dependent extraction fields
                        FieldFormattersCollection.AddItemGlobal(StoredFieldFormatter, false);
                        // Read after the add, as with the rule, so FormatterId matches the
                        // formatter's Id once it is in the collection.
                        FormatterId = StoredFieldFormatter.Id;
                        break;
                    case (RulePasteLogic.Copy):
                        //Add with another name (if required) but keep GUID
                        FieldFormattersCollection.AddItemGlobal(StoredFieldFormatter, true);
                        FormatterId = StoredFieldFormatter.Id;
                        break;
                    case (RulePasteLogic.Overwrite):
                        FieldFormattersCollection.ReplaceItemGlobal(StoredFieldFormatter);
                        break;
                }

                StoredFieldFormatter.UpdateFromStored(logic);

            }
        }


        #endregion
    }
}
