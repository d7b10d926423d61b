// Stand-in for the product's trained document classifier: scores its labels by how often they occur in the document's text.
using System.Text.RegularExpressions;
using CEActExtraction.Settings;
using CECommon;
using CECommon.Interfaces;
using CECommon.Structures;

namespace CEActExtraction.Settings.ExtractionTypes
{
    [Serializable]
    public class ClassLocator : BaseLocator, IClassificationLocator
    {
        public List<string> Labels { get; set; } = new List<string>();
        public List<IClassLocatorResult> Results { get; private set; } = new List<IClassLocatorResult>();
        public List<LocatorField> Fields { get; } = new List<LocatorField>();

        public override List<IAlternative> Execute(ExtractionField field, List<WorkflowDocument> docs, int processId, IProgress<ProgressMessage> progress,
            CancellationToken ct, bool testMode, string regex, IDocumentProcess docProcess, bool ignoreScripts)
        {
            Dictionary<string, int> counts = Count(docs);
            ClassifierDecisionResult best = Best(counts);
            Results = best.IsConfident ? new List<IClassLocatorResult> { new ClassLocatorResult { Type = best.Type, Confidence = best.Confidence } } : new List<IClassLocatorResult>();
            return Matching(counts.Where(p => p.Value > 0).Select(p => p.Key), regex);
        }

        protected Dictionary<string, int> Count(List<WorkflowDocument> docs)
        {
            string text = string.Join(Environment.NewLine, docs.Select(DocumentText.Read));
            return Labels.ToDictionary(p => p, p => Regex.Matches(text, Regex.Escape(p), RegexOptions.IgnoreCase).Count);
        }

        protected static ClassifierDecisionResult Best(Dictionary<string, int> counts)
        {
            int total = counts.Values.Sum();
            KeyValuePair<string, int> best = counts.OrderByDescending(p => p.Value).FirstOrDefault();
            return new ClassifierDecisionResult
            {
                Type = best.Key,
                Confidence = total > 0 ? (double)best.Value / total : 0,
                IsConfident = total > 0
            };
        }
    }

    public class ClassLocatorResult : IClassLocatorResult
    {
        public string Type { get; set; }
        public double Confidence { get; set; }
    }

    public class ClassifierDecisionResult : ClassLocatorResult, IClassifierDecisionResult
    {
        public bool IsConfident { get; set; }
        public double ConfidencePercent => Confidence * 100;
    }
}
