// Stand-in for the product's selection-list matcher: scores each catalog process by its code and title found in the document's text.
using CEActExtraction.Settings.ExtractionTypes.SelectionList;
using CECommon;
using CECommon.Interfaces;
using CECommon.Structures;

namespace CEActExtraction.Settings.ExtractionTypes
{
    [Serializable]
    public class SelectionListLocator : BaseLocator, IClassificationLocator
    {
        private static readonly Dictionary<string, Func<SelectionListProcess, string>> values = new Dictionary<string, Func<SelectionListProcess, string>>
        {
            { "ProcessKey", p => p.ProcessKey },
            { "Code", p => p.Code },
            { "Title", p => p.Official.Title }
        };

        public SelectionListCatalog Catalog { get; set; }
        public List<IClassLocatorResult> Results { get; private set; } = new List<IClassLocatorResult>();
        public List<LocatorField> Fields { get; } = values.Keys.Select(p => new LocatorField { Id = Guid.NewGuid(), Name = p }).ToList();

        public override List<IAlternative> Execute(ExtractionField field, List<WorkflowDocument> docs, int processId, IProgress<ProgressMessage> progress,
            CancellationToken ct, bool testMode, string regex, IDocumentProcess docProcess, bool ignoreScripts)
        {
            string text = string.Join(Environment.NewLine, docs.Select(DocumentText.Read));
            var best = Catalog.Processes
                .Select(p => (Process: p, Score: (Found(text, p.Code) ? 1 : 0) + (Found(text, p.Official.Title) ? 1 : 0)))
                .OrderByDescending(p => p.Score).FirstOrDefault(p => p.Score > 0);
            Results = new List<IClassLocatorResult> { Result(best.Process, best.Score) }.Where(p => p != null).ToList();
            if (best.Process == null)
            {
                return new List<IAlternative>();
            }
            return Matching(new[] { values[field?.LocatorField?.Name ?? "ProcessKey"](best.Process) }, regex);
        }

        protected virtual IClassLocatorResult Result(SelectionListProcess process, int score)
        {
            return process == null ? null : new ClassLocatorResult { Type = process.ProcessKey, Confidence = score / 2.0 };
        }

        private static bool Found(string text, string value)
        {
            return !string.IsNullOrWhiteSpace(value) && text.Contains(value, StringComparison.OrdinalIgnoreCase);
        }
    }
}
