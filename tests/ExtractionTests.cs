/*
 * Tests of the extraction field condition, which classifies by an extracted value and its
 * alternatives. They also cover the fields that a matched document type extracts and validates for
 * itself. Formatters, rules and locators go into the global collections so that their ids set on
 * fields resolve during the run.
 */
using CEActClassification.Settings;
using CEActExtraction.Settings;
using CEActExtraction.Settings.ExtractionTypes;
using CEActValidation.Settings;
using CEActValidation.Settings.FieldFormatters;
using CEActValidation.Settings.ValidationRules;
using CECommon.Structures;
using ClassifyDocuments;
using static ClassificationTests.Build;

namespace ClassificationTests
{
    public class ExtractionTests
    {
        /// <summary>
        /// One document with a single extraction result named Kind, holding the given value and one
        /// Alternative per extra string.
        /// </summary>
        private static FileDocumentProcess Extracted(string value, params string[] alternatives)
        {
            var process = Process("text");
            process.Attachments[0].ExtractionResults = new ExtractionResults();
            process.Attachments[0].ExtractionResults.Results.Add(new ExtractionResult
            {
                ExtractionField = new ExtractionField { Name = "Kind" },
                Value = value,
                Alternatives = alternatives.Select(p => new Alternative(p)).ToList<CECommon.Interfaces.IAlternative>()
            });
            return process;
        }

        private static ClassificationPattern Field(Action<ClassificationTypeField> set, ClassificationPattern result)
        {
            // The lower-case 'kind' still finds the result named Kind.
            return Condition<ClassificationTypeField>(ClassificationTypes.ExtractionField, p => { p.ExtractionFieldName = "kind"; set(p); }, result);
        }

        [Fact]
        public void ExtractionFieldIsFormattedOnACopyThenValidatedOrMatchedByAlternative()
        {
            var formatter = new RegexReplaceFormatter { Pattern = "^inv$", Replacement = "A" };
            var rule = new RegexValidationRule { Pattern = @"^\d+$" };
            FieldFormattersCollection.AddItemGlobal(formatter, false);
            ValidationRulesCollection.AddItemGlobal(rule, false);

            // The formatter leaves inv-1 unchanged but turns the alternative inv into A, an
            // existing type, so A is assigned; the stored alternative is still inv afterwards, so
            // formatting works on a copy.
            var formatted = Extracted("inv-1", "inv");
            Assert.Equal(new[] { "A" }, Classify(formatted, Field(p => p.Formatter = formatter, Result(null))));
            Assert.Equal("inv", formatted.Attachments[0].ExtractionResults.Results[0].Alternatives[0].Value);

            // With a rule, a valid alternative (123) makes the condition match and Result(B)
            // assigns B, while no valid alternative (y) assigns nothing. Without a rule, the
            // alternative b picks type B regardless of case. A blank value gives no type even
            // though its alternative is B.
            Assert.Equal(new[] { "B" }, Classify(Extracted("x", "123"), Field(p => p.ValidationRule = rule, Result(B))));
            Assert.Equal(new[] { "" }, Classify(Extracted("x", "y"), Field(p => p.ValidationRule = rule, Result(B))));
            Assert.Equal(new[] { "B" }, Classify(Extracted("x", "x", "b"), Field(p => { }, Result(null))));
            Assert.Equal(new[] { "" }, Classify(Extracted(" ", "B"), Field(p => { }, Result(null))));

            var missing = Condition<ClassificationTypeField>(ClassificationTypes.ExtractionField, p => p.ExtractionFieldName = "Total", Result(null));
            // A field name with no result on the document throws instead of simply not matching.
            Assert.Equal("Extractionfield Total does not exist for this document", Assert.Throws<Exception>(() => Classify(Extracted("x"), missing)).Message);
        }

        [Fact]
        public void AssignedTypesFieldsAreExtractedAndValidated()
        {
            // The stub ClassLocator passes on the labels it counted at least once, so Word gets
            // 'invoice' and Other gets 'total'.
            var word = new ClassLocator { Labels = { "invoice" } };
            var other = new ClassLocator { Labels = { "total" } };
            LocatorsCollection.AddItemGlobal(word, false);
            LocatorsCollection.AddItemGlobal(other, false);
            var upper = new RegexReplaceFormatter { Pattern = "invoice", Replacement = "INVOICE" };
            var letters = new RegexValidationRule { Pattern = "^INVOICE$" };
            var digits = new RegexValidationRule { Pattern = @"^\d+$" };
            FieldFormattersCollection.AddItemGlobal(upper, false);
            ValidationRulesCollection.AddItemGlobal(letters, false);
            ValidationRulesCollection.AddItemGlobal(digits, false);
            var invoice = new DocumentType("Invoice");
            invoice.DocumentTypeFields.Add(new DocumentTypeField(new ExtractionField { LocatorId = word.Id }, new ValidationField { FormatterId = upper.Id, ValidationRuleId = letters.Id }) { Name = "Word" });
            invoice.DocumentTypeFields.Add(new DocumentTypeField(new ExtractionField { LocatorId = other.Id }, new ValidationField { ValidationRuleId = digits.Id }) { Name = "Other" });
            var settings = Settings(All(Result(invoice)));
            settings.DocumentTypes.Add(invoice);
            var process = Process("Invoice 17, total 20");

            var progress = Run(settings, process);

            var results = process.Attachments[0].ExtractionResults.Results;
            // Word's value is formatted to INVOICE and passes its rule. Other's 'total' fails the
            // digits rule, is kept with IsValid false and is reported in the progress.
            Assert.Equal(new[] { "Word=INVOICE:True", "Other=total:False" }, results.Select(p => p.ExtractionField.Name + "=" + p.Value + ":" + p.IsValid));
            Assert.Contains(progress.Messages, p => p.Message == "Field Other value 'total' is invalid");
        }
    }
}
