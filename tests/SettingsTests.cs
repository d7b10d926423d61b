/*
 * Tests of ClassificationSettings beyond classifying: XML save and load, Validate, storing
 * referenced locators, formatters, rules and scripts for copy and paste, finding and replacing ids
 * and script names, and listing the type hierarchy. Most patterns here are never run, so their ids
 * need not resolve; the paste test registers real items in the global collections.
 */
using CEActClassification.Settings;
using CEActExtraction.Settings;
using CEActExtraction.Settings.ExtractionTypes;
using CEActValidation.Settings;
using CEActValidation.Settings.FieldFormatters;
using CEActValidation.Settings.ValidationRules;
using CECommon;
using CECommon.Settings;
using CECommon.Structures;
using CEScripting;
using static ClassificationTests.Build;

namespace ClassificationTests
{
    public class SettingsTests
    {
        /// <summary>
        /// A type with a single field named Total whose extraction and validation parts refer to
        /// the given ids.
        /// </summary>
        private static DocumentType TypeWithField(string name, Guid locatorId, Guid formatterId, Guid ruleId)
        {
            var type = new DocumentType(name);
            var field = new DocumentTypeField(new ExtractionField { LocatorId = locatorId }, new ValidationField { FormatterId = formatterId, ValidationRuleId = ruleId })
            {
                Name = "Total"
            };
            type.DocumentTypeFields.Add(field);
            return type;
        }

        [Fact]
        public void SaveAndLoadKeepsTypesFieldsAndEveryConditionSetting()
        {
            // Random ids for locator, formatter and rule: the round trip has to keep ids whether
            // or not they resolve.
            var invoice = TypeWithField("Invoice", Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
            invoice.DocumentTypeFields[0].ExtractionField.LocatorField = new LocatorField { Id = Guid.NewGuid(), Name = "Title" };
            invoice.DocumentTypeFields[0].ExtractionField.SetSearchType(SearchTypes.SelectionListModel);
            var credit = new DocumentType("Credit") { DisplayName = "Credit note" };
            invoice.DocumentTypes.Add(credit);
            // One pattern of each condition kind, eight in all, each with its settings filled in,
            // so the round trip covers every kind.
            var settings = Settings(
                All(Result(invoice, true), Result(credit)),
                Condition<ClassificationTypeLocator>(ClassificationTypes.Locator, p => p.LocatorId = Guid.NewGuid(), Result(invoice)),
                Condition<ClassificationTypeClassifier>(ClassificationTypes.Classifier, p =>
                {
                    p.LocatorId = Guid.NewGuid();
                    p.MinConfidence = 75.5;
                    p.FormatterId = Guid.NewGuid();
                    p.ValidationRuleId = Guid.NewGuid();
                }, Result(null)),
                Condition<ClassificationTypeField>(ClassificationTypes.ExtractionField, p =>
                {
                    p.ExtractionFieldName = "Total";
                    p.FormatterId = Guid.NewGuid();
                    p.ValidationRuleId = Guid.NewGuid();
                }, Result(credit)),
                Condition<ClassificationTypeOrigin>(ClassificationTypes.Origin, p => p.OriginType = OriginTypes.Email, Result(credit)),
                Condition<ClassificationTypeIndex>(ClassificationTypes.IndexInParent, p => { p.IndexInParent = "2-"; p.Step = 2; }, Result(credit)),
                Condition<ClassificationTypeFileName>(ClassificationTypes.OriginalFileName, p => p.Pattern = "inv.*", Result(invoice)),
                Condition<ClassificationTypeScript>(ClassificationTypes.Script, p => p.ScriptClass = "Sample", Result(null)));
            settings.AllowMultipleMatches = true;
            settings.DocumentTypes.Add(invoice);

            string saved = Xml(settings);
            var loaded = Load(saved);

            // Saving the loaded settings must give the same XML text, so anything dropped or
            // changed on load would show up here.
            Assert.Equal(saved, Xml(loaded));
            Assert.Equal(8, loaded.Patterns.Count);
            Assert.Equal(75.5, ((ClassificationTypeClassifier)loaded.Patterns[2].ClassificationTypeObject).MinConfidence);
            Assert.True(((ClassificationTypeResult)loaded.Patterns[0].Patterns[0].ClassificationTypeObject).IsOptionalResult);
            // The child type's ParentId is set from its parent on load.
            Assert.Equal(invoice.Id, loaded.DocumentTypes[0].DocumentTypes[0].ParentId);

            // Switching MatchLogic to RESULT replaces the condition's settings object with a
            // ClassificationTypeResult, which the cast relies on. Credit is not among these
            // settings' types, yet its id survives the round trip.
            var switched = Condition<ClassificationTypeIndex>(ClassificationTypes.IndexInParent, p => { });
            switched.MatchLogic = MatchLogic.RESULT;
            ((ClassificationTypeResult)switched.ClassificationTypeObject).DocumentTypeId = credit.Id;
            Assert.Equal(credit.Id, ((ClassificationTypeResult)Load(Xml(Settings(switched))).Patterns[0].ClassificationTypeObject).DocumentTypeId);
        }

        [Fact]
        public void ValidateReportsEachBrokenSettingWithItsPrefix()
        {
            // The solution folder is the documents' Folder, which holds no script classes, so the
            // check for the script class fails.
            Global.ExecutingAssembly = ExecutingAssembly.ActAssembly;
            Scripting.SolutionFolder = Folder;
            // The field's locator id is random, so it is reported; Guid.Empty for formatter and
            // rule is not.
            var invoice = TypeWithField("Invoice", Guid.NewGuid(), Guid.Empty, Guid.Empty);
            var settings = Settings(
                All(Result(new DocumentType("Gone"))),
                Condition<ClassificationTypeFileName>(ClassificationTypes.OriginalFileName, p => p.Pattern = "(", Result(invoice)),
                Condition<ClassificationTypeField>(ClassificationTypes.ExtractionField, p => { }, Result(invoice)),
                Condition<ClassificationTypeField>(ClassificationTypes.ExtractionField, p => { p.ExtractionFieldName = "Total"; p.FormatterId = Guid.NewGuid(); }, Result(invoice)),
                Condition<ClassificationTypeLocator>(ClassificationTypes.Locator, p => { }, Result(invoice)),
                Condition<ClassificationTypeClassifier>(ClassificationTypes.Classifier, p => { }, Result(invoice)),
                Condition<ClassificationTypeScript>(ClassificationTypes.Script, p => p.ScriptClass = "", Result(invoice)));
            settings.DocumentTypes.Add(invoice);

            // Errors carry the type name or condition kind as prefix: type fields first, then
            // patterns in order. The file name error ends with the regex parser's own message,
            // taken from the third part of the actual text so its wording does not matter. An
            // empty script class gives two errors.
            var errors = settings.Validate().Select(p => p.ErrString).ToList();

            Assert.Equal(new[]
            {
                "Invoice: Field Total locator was set but does not exist",
                "All: Classification Pattern has a document ID mapped which no longer exists",
                "OriginalFileName: Classification type file name pattern is not valid: " + errors[2].Split(": ", 3)[2],
                "ExtractionField: Extractionfield has no valid field set",
                "ExtractionField: Extractionfield formatter was set but does not exist",
                "Locator: Classification locator type has no valid locator set",
                "Classifier: Classification classifier type has no valid classifier set",
                "Script: Classification script class cannot be empty",
                "Script: Classification script class is selected but cannot be found in the script solution."
            }, errors);
        }

        [Fact]
        public void CopyAndPasteCarriesLocatorsFormattersRulesAndScripts()
        {
            // A fresh solution with one script, Sample, which the script condition below refers
            // to.
            Scripting.SolutionFolder = Directory.CreateTempSubdirectory("scripts").FullName;
            Scripting.AddDocument(ClassificationTypeScript.FolderName, "Sample", "public class Sample { }", false, false);
            var locator = new ClassLocator { Id = Guid.NewGuid(), Name = "Loc" };
            var formatter = new RegexReplaceFormatter { Id = Guid.NewGuid(), Name = "Fmt" };
            var rule = new RegexValidationRule { Id = Guid.NewGuid(), Name = "Rule" };
            LocatorsCollection.AddItemGlobal(locator, true);
            FieldFormattersCollection.AddItemGlobal(formatter, true);
            ValidationRulesCollection.AddItemGlobal(rule, true);
            // The lambdas below save each condition object into these locals while setting it, so
            // its ids can be checked after pasting.
            ClassificationTypeLocator locatorCondition = null;
            ClassificationTypeField fieldCondition = null;
            ClassificationTypeScript scriptCondition = null;
            var settings = Settings(Condition<ClassificationTypeLocator>(ClassificationTypes.Locator, p => (locatorCondition = p).Locator = locator,
                Condition<ClassificationTypeField>(ClassificationTypes.ExtractionField, p => { (fieldCondition = p).Formatter = formatter; p.ValidationRule = rule; }, Result(null)),
                Condition<ClassificationTypeScript>(ClassificationTypes.Script, p => (scriptCondition = p).ScriptClass = "Sample", Result(null))));
            Guid oldLocatorId = locator.Id;

            // StoreItems keeps the referenced items on the conditions; each UpdateFromStored then
            // brings them back under the given paste rule.
            settings.StoreItems();
            settings.UpdateFromStored(RulePasteLogic.New);

            // New gives the locator a new id and the condition's LocatorId follows it; the
            // collections hold the same instances under the ids the conditions now use.
            Assert.NotEqual(oldLocatorId, locator.Id);
            Assert.Same(locator, LocatorsCollection.GetItem(locatorCondition.LocatorId));
            Assert.Same(formatter, FieldFormattersCollection.GetItem(fieldCondition.FormatterId));
            Assert.Same(rule, ValidationRulesCollection.GetItem(fieldCondition.ValidationRuleId));

            // A second locator named Loc is added first, so Copy renames the stored one to 'Loc
            // (2)' and keeps the condition on its id. It also copies the script as Sample2, with
            // the class inside renamed.
            LocatorsCollection.AddItemGlobal(new ClassLocator { Name = "Loc" }, false);
            settings.UpdateFromStored(RulePasteLogic.Copy);

            Assert.Equal("Loc (2)", locator.Name);
            Assert.Equal(locator.Id, locatorCondition.LocatorId);
            Assert.Equal("Sample2", scriptCondition.ScriptClass);
            Assert.Contains("class Sample2", Scripting.DocumentLoadAndGetText("Sample2", ClassificationTypeScript.FolderName, "", false, false));

            // Overwrite puts the stored locator back in place of the item with its id and writes
            // the stored script text, not renamed, over Sample2.
            LocatorsCollection.ReplaceItemGlobal(new ClassLocator { Id = locator.Id, Name = "Other" });
            settings.UpdateFromStored(RulePasteLogic.Overwrite);

            Assert.Same(locator, LocatorsCollection.GetItem(locator.Id));
            Assert.Equal("public class Sample { }", Scripting.DocumentLoadAndGetText("Sample2", ClassificationTypeScript.FolderName, "", false, false));

            // UnStoreItems drops the stored items from the conditions.
            settings.UnStoreItems();

            Assert.Null(locatorCondition.StoredLocator);
            Assert.Null(scriptCondition.StoredScript);
        }

        [Fact]
        public void FindAndReplaceReachesNestedPatternsAndTypeFields()
        {
            // Ids are placed in a child type's field, in a classifier nested in All and on a field
            // condition's rule, so the lookups must reach nested patterns and child types.
            Guid typeLocator = Guid.NewGuid(), typeFormatter = Guid.NewGuid(), typeRule = Guid.NewGuid(), classifierLocator = Guid.NewGuid(), fieldRule = Guid.NewGuid();
            var invoice = new DocumentType("Invoice");
            invoice.DocumentTypes.Add(TypeWithField("Credit", typeLocator, typeFormatter, typeRule));
            var settings = Settings(All(
                Condition<ClassificationTypeClassifier>(ClassificationTypes.Classifier, p => p.LocatorId = classifierLocator, Result(invoice)),
                Condition<ClassificationTypeField>(ClassificationTypes.ExtractionField, p => { p.ExtractionFieldName = "Total"; p.ValidationRuleId = fieldRule; },
                    Condition<ClassificationTypeScript>(ClassificationTypes.Script, p => p.ScriptClass = "Sample", Result(invoice))),
                Condition<ClassificationTypeScript>(ClassificationTypes.Script, p => p.ScriptClass = "SAMPLE", Result(invoice))));
            settings.DocumentTypes.Add(invoice);
            Guid newId = Guid.NewGuid();

            Assert.True(settings.HasLocatorId(typeLocator) && settings.HasLocatorId(classifierLocator) && settings.HasFormatterId(typeFormatter));
            Assert.True(settings.HasValidationRuleId(typeRule) && settings.HasValidationRuleId(fieldRule));
            Assert.False(settings.HasLocatorId(newId) || settings.HasFormatterId(newId) || settings.HasValidationRuleId(newId));

            // Each Replace changes only its own kind: the old ids disappear and the new id is
            // found as locator, formatter and rule.
            settings.ReplaceLocatorId(classifierLocator, newId);
            settings.ReplaceFormatterId(typeFormatter, newId);
            settings.ReplaceValidationRuleId(fieldRule, newId);

            Assert.False(settings.HasLocatorId(classifierLocator) || settings.HasFormatterId(typeFormatter) || settings.HasValidationRuleId(fieldRule));
            Assert.True(settings.HasLocatorId(newId) && settings.HasFormatterId(newId) && settings.HasValidationRuleId(newId));

            // Script names are compared ignoring case, so 'Sample' nested under the field
            // condition and 'SAMPLE' both count, and both are renamed.
            Assert.Equal(2, settings.Patterns[0].HasScript("sample"));
            settings.Patterns[0].ReplaceScript("Sample", "Renamed");
            Assert.Equal(2, settings.Patterns[0].HasScript("Renamed"));

            var fields = new List<string>();
            // Only the field condition names a field, so the list holds just Total.
            settings.Patterns[0].GetAllExtractionFields(fields);
            Assert.Equal(new[] { "Total" }, fields);
        }

        [Fact]
        public void DocumentTypesAllWithHierarchyGivesPaths()
        {
            var parent = new DocumentType("Parent");
            var child = new DocumentType("Child");
            parent.DocumentTypes.Add(child);
            child.DocumentTypes.Add(new DocumentType("Grandchild"));
            var settings = Settings();
            settings.DocumentTypes.Add(parent);
            settings.DocumentTypes.Add(new DocumentType("Other"));

            // Types come depth first, each shown with its ancestors joined by ' > '.
            Assert.Equal(new[] { "Parent", "Parent > Child", "Parent > Child > Grandchild", "Other" },
                settings.DocumentTypesAllWithHierarchy.Select(p => p.Value));
        }
    }
}
