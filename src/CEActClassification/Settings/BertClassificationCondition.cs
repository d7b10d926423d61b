/*
 * Decides whether a classifier decision result satisfies one classification rule, returning a
 * match flag and, for a name match, the single matching type. The result must be confident, with a
 * finite percentage from 0 to 100 that reaches the rule's MinConfidence. The type name may first
 * be reformatted, and a formatter exception counts as no match. With a validation rule, the flag
 * comes from validating the formatted name and no type is returned; otherwise the name is matched
 * case-insensitively against the supplied types.
 */
using System;
using System.Collections.Generic;
using CECommon.Structures;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using CECommon;
using CECommon.Interfaces;
using CECommon.Settings;

namespace CEActClassification.Settings
{
    internal static class BertClassificationCondition
    {
        internal static (bool, List<DocumentType>?) Evaluate(
            IClassifierDecisionResult result,
            ClassificationTypeClassifier rule,
            WorkflowDocument doc,
            IDocumentProcess process,
            List<DocumentType> types,
            IProgress<ProgressMessage> progress,
            CancellationToken ct)
        {
            // Example: 85.5 percent passes this gate, while NaN, 120 or -1 fail before any
            // formatting runs.
            if (!result.IsConfident
                || !double.IsFinite(result.ConfidencePercent)
                || result.ConfidencePercent is < 0 or > 100)
            {
                return (false, null);
            }

            var name = result.Type;
            if (rule.Formatter != null)
            {
                try
                {
                    name = rule.Formatter.FormatValue(name, null, null, ct, SrcApplications.CLASSIFICATION);
                }
                catch (Exception)
                {
                    return (false, null);
                }
            }

            // MinConfidence uses the same 0 to 100 scale, so 85.5 against a minimum of 90 is
            // rejected.
            if (result.ConfidencePercent < rule.MinConfidence)
            {
                return (false, null);
            }

            // When a validation rule exists the types list is never consulted and the returned
            // list is null even on success.
            if (rule.ValidationRule != null)
            {
                var extractionResult = new CEActExtraction.Settings.ExtractionResult
                {
                    Value = name
                };

                return (
                    rule.ValidationRule.Execute(
                        doc,
                        extractionResult,
                        process.ProcessId,
                        progress,
                        ct,
                        SrcApplications.CLASSIFICATION,
                        process).IsValidAny,
                    null);
            }

            var matchingType = types.FirstOrDefault(t =>
                t.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            return matchingType != null
                ? (true, new List<DocumentType> { matchingType })
                : (false, null);
        }
    }
}
