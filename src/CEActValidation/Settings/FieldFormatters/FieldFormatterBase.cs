/*
 * Base class for formatters that rewrite extracted values, plus the global registry in which the
 * validator looks them up by id.
 */
using CEActExtraction.Settings;
using CECommon;
using CECommon.Interfaces;
using CECommon.Settings;
using CECommon.Structures;

namespace CEActValidation.Settings.FieldFormatters
{
    [Serializable]
    public abstract class FieldFormatterBase : INamedItem
    {
        public Guid Id { get; set; }
        public string Name { get; set; }

        public abstract string FormatValue(string value, WorkflowDocument doc, ExtractionResult result, CancellationToken ct, SrcApplications application);

        /// <summary>
        /// Runs FormatValue on the result's value and then on each alternative, changing them in
        /// place; the list is neither reordered nor resized, and calls for alternatives already see
        /// the formatted main value on result.
        /// </summary>
        public void Execute(WorkflowDocument doc, ExtractionResult result, int processId, IProgress<ProgressMessage> progress, CancellationToken ct,
            SrcApplications application)
        {
            result.Value = FormatValue(result.Value, doc, result, ct, application);
            foreach (IAlternative alternative in result.Alternatives)
            {
                alternative.Value = FormatValue(alternative.Value, doc, result, ct, application);
            }
        }

        public virtual void StoreItems()
        {
        }

        public virtual void UnStoreItems()
        {
        }

        public virtual void UpdateFromStored(RulePasteLogic logic)
        {
        }
    }

    public class FieldFormattersCollection : ItemsCollection<FieldFormatterBase>
    {
    }
}
