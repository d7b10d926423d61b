/*
 * Tests of SelectionListDocumentTypeSynchronizer, which turns a selection-list catalog into a tree
 * of document types under one root per catalog. They also cover classifying with that tree. The
 * root carries one field per locator value, each tied to the locator passed in, and gets a review
 * type and an unmatched type beside the process types.
 */
using CEActClassification.Settings;
using CEActExtraction.Settings;
using CEActExtraction.Settings.ExtractionTypes;
using CEActExtraction.Settings.ExtractionTypes.SelectionList;
using CECommon.Structures;
using static ClassificationTests.Build;

namespace ClassificationTests
{
    public class SelectionListTests
    {
        /// <summary>
        /// Path holds only the parent key. This Process hides Build.Process, so the last test calls
        /// Build.Process by name.
        /// </summary>
        private static SelectionListProcess Process(string key, string parent, string code, string title, string actor)
        {
            return new SelectionListProcess
            {
                ProcessKey = key,
                ParentProcessKey = parent,
                Code = code,
                Official = { Title = title },
                Path = parent == null ? new List<string>() : new List<string> { parent },
                ActorIds = { actor }
            };
        }

        private static SelectionListCatalog Catalog(params SelectionListProcess[] processes)
        {
            var catalog = new SelectionListCatalog { CatalogId = "C1", Customer = "ACME" };
            catalog.Processes.AddRange(processes);
            return catalog;
        }

        private static string Tree(DocumentType type)
        {
            // Writes name=display name, then the children in brackets, depth first.
            return type.Name + "=" + type.DisplayName + (type.DocumentTypes.Any() ? "(" + string.Join(",", type.DocumentTypes.Select(Tree)) + ")" : "");
        }

        [Fact]
        public void SynchronizeCreatesThenUpdatesAndRetainsProcessTypes()
        {
            var settings = Settings();
            var locator = new SelectionListLocator();
            var p1 = Process("P1", null, "A1", "Taxes", "actor2");
            var p2 = Process("P2", "P1", "A2", "Tax return", "actor1");

            // First run: the root is created, and P1, P2, P3 plus the review and unmatched types
            // make five created types. A process's display name is its code and title; the root's
            // is customer and catalog id.
            var first = SelectionListDocumentTypeSynchronizer.Synchronize(settings, locator, Catalog(p1, p2, Process("P3", "P1", "A3", "Payroll", "actor2")));

            var root = Assert.Single(settings.DocumentTypes);
            Assert.Equal("__SELECTIONLIST_ROOT__.C1=ACME — C1(P1=A1 Taxes(P2=A2 Tax return,P3=A3 Payroll),__SELECTIONLIST_REVIEW__=Selection list — review required,"
                + "__SELECTIONLIST_UNMATCHED__=Selection list — unmatched)", Tree(root));
            Assert.True(first.RootCreated && first.CreatedProcessCount == 5 && first.UpdatedProcessCount == 0 && first.RetainedDocumentTypeNames.Count == 0);
            Assert.All(root.DocumentTypeFields, p => Assert.True(p.ExtractionField.LocatorId == locator.Id && p.ExtractionField.SearchType == SearchTypes.SelectionList));
            Assert.Equal(new[] { "ProcessKey", "Code", "Title" }, root.DocumentTypeFields.Select(p => p.Name));

            var model = new SelectionListModelLocator();
            p2.Official.Title = "Tax return 2026";
            // Second run with the model locator: P3 is no longer in the catalog but is kept,
            // reported as retained and now listed before P2. P1, P2 and the two special types
            // count as four updates, and the root fields now point at the model with its search
            // type.
            var second = SelectionListDocumentTypeSynchronizer.Synchronize(settings, model, Catalog(p1, p2));

            Assert.StartsWith("__SELECTIONLIST_ROOT__.C1=ACME — C1(P1=A1 Taxes(P3=A3 Payroll,P2=A2 Tax return 2026),", Tree(root));
            Assert.True(!second.RootCreated && second.CreatedProcessCount == 0 && second.UpdatedProcessCount == 4);
            Assert.Equal(new[] { "P3" }, second.RetainedDocumentTypeNames);
            Assert.All(root.DocumentTypeFields, p => Assert.True(p.ExtractionField.LocatorId == model.Id && p.ExtractionField.SearchType == SearchTypes.SelectionListModel));

            var actors = Settings();
            var catalog = Catalog(p1, p2, Process("P4", null, "A4", "Fees", "actor3"));
            // Only actor1 is active: P4 (actor3) is left out, yet P1 appears although actor2 is
            // not active either; Skip(1) passes over the root.
            catalog.ActiveActorIds.Add("actor1");
            SelectionListDocumentTypeSynchronizer.Synchronize(actors, locator, catalog);

            Assert.Equal(new[] { "P1", "P2", "__SELECTIONLIST_REVIEW__", "__SELECTIONLIST_UNMATCHED__" }, actors.DocumentTypesAll.Skip(1).Select(p => p.Name));
        }

        [Fact]
        public void ProcessTypeGetsTheRootsFieldsExtracted()
        {
            var locator = new SelectionListModelLocator { Catalog = Catalog(Process("P1", null, "A1", "Taxes", "actor1"), Process("P2", "P1", "A2", "Tax return", "actor1")) };
            LocatorsCollection.AddItemGlobal(locator, false);
            var settings = Settings(Condition<ClassificationTypeClassifier>(ClassificationTypes.Classifier, p => p.Locator = locator, Result(null)));
            SelectionListDocumentTypeSynchronizer.Synchronize(settings, locator, locator.Catalog);
            // 'Form A2: Tax return' holds P2's code and title, score 2, and neither of P1's, so P2
            // is an automatic match. The settings are saved and loaded first, so the run uses the
            // loaded copy.
            var process = Build.Process("Form A2: Tax return");

            Run(Load(Xml(settings)), process);

            var doc = process.Attachments[0];
            // The three values come from the root's ProcessKey, Code and Title fields, each filled
            // from the matched process.
            Assert.Equal("P2", doc.DocumentTypes.Single().Name);
            Assert.Equal(new[] { "ProcessKey=P2", "Code=A2", "Title=Tax return" }, doc.ExtractionResults.Results.Select(p => p.ExtractionField.Name + "=" + p.Value));
        }
    }
}
