/*
 * Base class for validation rules, plus their global registry. Subclasses decide whether a single
 * string is valid. Execute applies that test to the result's value and its alternatives, and
 * reports success if any one of them passes.
 */
using CEActExtraction.Settings;
using CECommon;
using CECommon.Interfaces;
using CECommon.Settings;
using CECommon.Structures;

namespace CEActValidation.Settings.ValidationRules
{
    [Serializable]
    public abstract class ValidationRuleBase : INamedItem
    {
        public Guid Id { get; set; }
        public string Name { get; set; }

        public ValidationRuleResult Execute(WorkflowDocument doc, ExtractionResult result, int processId, IProgress<ProgressMessage> progress,
            CancellationToken ct, SrcApplications application, IDocumentProcess docProcess, ExtractionResults allResults = null)
        {
            return new ValidationRuleResult
            {
                IsValidAny = IsValid(result.Value) || result.Alternatives.Any(p => IsValid(p.Value))
            };
        }

        protected abstract bool IsValid(string value);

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

    public class ValidationRuleResult
    {
        public bool IsValidAny { get; set; }
    }

    public class ValidationRulesCollection : ItemsCollection<ValidationRuleBase>
    {
    }
}
