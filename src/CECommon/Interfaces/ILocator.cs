/*
 * Contracts for named items identified by id, and for locators, plus the result shapes they
 * return. INamedItem is what ItemsCollection requires: Id for lookups and Name for renaming
 * duplicates. Classification results carry a type name together with a confidence.
 */
using CEActExtraction.Settings;
using CECommon.Settings;
using CECommon.Structures;

namespace CECommon.Interfaces
{
    public interface ILocator : INamedItem
    {
        List<IAlternative> Execute(ExtractionField field, List<WorkflowDocument> docs, int processId, IProgress<ProgressMessage> progress,
            CancellationToken ct, bool testMode, string regex, IDocumentProcess docProcess, bool ignoreScripts);
        void UpdateFromStored(RulePasteLogic logic);
    }

    public interface INamedItem : IGuidIdentified
    {
        string Name { get; set; }
    }

    public interface IAlternative
    {
        string Value { get; set; }
    }

    public interface IClassLocatorResult
    {
        string Type { get; }
        double Confidence { get; }
    }

    public interface IClassifierDecisionResult : IClassLocatorResult
    {
        bool IsConfident { get; }
        double ConfidencePercent { get; }
    }
}
