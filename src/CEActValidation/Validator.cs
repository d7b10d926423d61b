/*
 * Formats and then checks extracted field values for one document. For each configured validation
 * field, it finds the extraction result with the same name, ignoring case. Fields without a
 * result, and calls with null results, are skipped.
 */
using CEActExtraction.Settings;
using CEActValidation.Settings;
using CEActValidation.Settings.FieldFormatters;
using CEActValidation.Settings.ValidationRules;
using CECommon;
using CECommon.Interfaces;
using CECommon.Structures;

namespace CEActValidation
{
    public class Validator
    {
        private readonly IProgress<ProgressMessage> progress;
        private readonly int processId;
        private readonly CancellationToken ct;

        public Validator(IProgress<ProgressMessage> progress, int processId, CancellationToken ct)
        {
            this.progress = progress;
            this.processId = processId;
            this.ct = ct;
        }

        public void ValidateFields(ValidationSettings settings, ExtractionResults results, WorkflowDocument doc, List<ValidationField> fields,
            bool testMode, IDocumentProcess docProcess)
        {
            foreach (ValidationField field in fields)
            {
                ExtractionResult result = results?.Results.FirstOrDefault(p => p.ExtractionField.Name.Equals(field.Name, StringComparison.OrdinalIgnoreCase));
                if (result == null)
                {
                    continue;
                }

                // The formatter runs before the rule so the rule sees formatted text: a formatter
                // that turns "1 200" into "1200", followed by a digits-only rule, leaves the
                // result valid. A missing formatter is skipped.
                FieldFormattersCollection.GetItem(field.FormatterId)?.Execute(doc, result, processId, progress, ct, SrcApplications.CLASSIFICATION);
                ValidationRuleBase rule = ValidationRulesCollection.GetItem(field.ValidationRuleId);
                // When no rule is found the field counts as valid; the flag is overwritten on
                // every run, so an earlier failure does not stay.
                result.IsValid = rule == null || rule.Execute(doc, result, processId, progress, ct, SrcApplications.CLASSIFICATION, docProcess).IsValidAny;
                if (!result.IsValid)
                {
                    progress.Report(new ProgressMessage("Field " + field.Name + " value '" + result.Value + "' is invalid", processId, ProgressTypes.Warning));
                }
            }
        }
    }
}
