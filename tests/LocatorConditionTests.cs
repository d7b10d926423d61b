/*
 * Tests of the locator and classifier conditions, run against stub locators. These either count
 * their labels in each document's text, ignoring case, or look processes up in a selection-list
 * catalog. Confidence is the winning label's share of all label occurrences, compared as a
 * percentage with MinConfidence.
 */
using CEActClassification.Settings;
using CEActExtraction.Settings.ExtractionTypes;
using CEActExtraction.Settings.ExtractionTypes.SelectionList;
using CEActValidation.Settings.FieldFormatters;
using CEActValidation.Settings.ValidationRules;
using CECommon.Structures;
using static ClassificationTests.Build;

namespace ClassificationTests
{
    public class LocatorConditionTests
    {
        /// <summary>
        /// Conditions find their locator by id in the global collection, so each locator is added
        /// there first.
        /// </summary>
        private static T Registered<T>(T locator) where T : BaseLocator
        {
            LocatorsCollection.AddItemGlobal(locator, false);
            return locator;
        }

        private static ClassificationPattern Classifier(BaseLocator locator, Action<ClassificationTypeClassifier> set, ClassificationPattern result)
        {
            return Condition<ClassificationTypeClassifier>(ClassificationTypes.Classifier, p => { p.Locator = locator; set(p); }, result);
        }

        [Fact]
        public void LocatorMatchesWhenItFindsAnything()
        {
            var locator = Registered(new ClassLocator { Labels = { "invoice" } });
            Assert.Equal(new[] { "A", "" }, Classify(Process("Invoice no 5", "Dear Sir"),
                Condition<ClassificationTypeLocator>(ClassificationTypes.Locator, p => p.Locator = locator, Result(A))));
        }

        [Fact]
        public void ClassifierTypeIsFormattedOrValidatedElseItsConfidenceDecides()
        {
            var locator = Registered(new ClassLocator { Labels = { "A", "B" } });
            var formatter = new RegexReplaceFormatter { Pattern = "^B$", Replacement = "C" };
            var rule = new RegexValidationRule { Pattern = "^A$" };
            FieldFormattersCollection.AddItemGlobal(formatter, false);
            ValidationRulesCollection.AddItemGlobal(rule, false);

            // 'B B B A' counts B 3 and A 1, so B wins at 3/4 = 75% and passes 70; 'B B A' gives B
            // at 2/3, about 66.7%, and is dropped.
            Assert.Equal(new[] { "B", "" }, Classify(Process("B B B A", "B B A"), Classifier(locator, p => p.MinConfidence = 70, Result(null))));
            // The formatter turns the decided B into C, which becomes the type.
            Assert.Equal(new[] { "C" }, Classify(Process("B B B A"), Classifier(locator, p => p.Formatter = formatter, Result(null))));
            // With rule ^A$ and Result(B): 'A A A B' decides A at 75%, which is valid, so B is
            // assigned. 'A A B' decides A at 66.7%, under 70. 'B' decides B at 100% but fails the
            // rule.
            Assert.Equal(new[] { "B", "", "" }, Classify(Process("A A A B", "A A B", "B"), Classifier(locator, p => { p.ValidationRule = rule; p.MinConfidence = 70; }, Result(B))));
            // An id with no registered locator gives no type rather than an error.
            Assert.Equal(new[] { "" }, Classify(Process("B"), Condition<ClassificationTypeClassifier>(ClassificationTypes.Classifier, p => p.LocatorId = Guid.NewGuid(), Result(null))));
        }

        [Fact]
        public void ConfidentDecisionMeetingMinConfidencePicksItsType()
        {
            var locator = Registered(new OnnxClassifierLocator { Labels = { "A", "B" } });
            // 'A A B' gives A at 66.7%, over 60; 'A B' ties at 50%; 'nothing' contains neither
            // letter, so the decision is not confident.
            Assert.Equal(new[] { "A", "", "" }, Classify(Process("A A B", "A B", "nothing"), Classifier(locator, p => p.MinConfidence = 60, Result(null))));
            var rule = new RegexValidationRule { Pattern = "^A$" };
            ValidationRulesCollection.AddItemGlobal(rule, false);
            Assert.Equal(new[] { "B", "" }, Classify(Process("A A A B", "A A B"), Classifier(locator, p => { p.ValidationRule = rule; p.MinConfidence = 70; }, Result(B))));
        }

        [Fact]
        public void SelectionListModelPicksProcessReviewOrUnmatchedType()
        {
            var catalog = new SelectionListCatalog { CatalogId = "Tax", Processes = { new SelectionListProcess { ProcessKey = "P1", Code = "X1", Official = { Title = "Tax return" } } } };
            var locator = Registered(new SelectionListModelLocator { Catalog = catalog });
            var settings = Settings(Classifier(locator, p => { }, Result(null)));
            settings.DocumentTypes.AddRange(new[] { "P1", "__SELECTIONLIST_REVIEW__", "__SELECTIONLIST_UNMATCHED__" }.Select(p => new DocumentType(p)));
            // Code X1 and the title both found give score 2, AutoMatch and type P1. Only the
            // title, matched ignoring case, gives score 1 and the review type. No process found
            // gives the unmatched type. The three types are added to the settings so these names
            // resolve.
            var process = Process("X1: Tax return 2025", "tax return", "nothing");

            Run(settings, process);

            Assert.Equal(new[] { "P1", "__SELECTIONLIST_REVIEW__", "__SELECTIONLIST_UNMATCHED__" }, process.Attachments.Select(p => p.DocumentTypes.Single().Name));
        }
    }
}
