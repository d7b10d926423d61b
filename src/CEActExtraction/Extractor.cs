/*
 * Runs each configured extraction field against one document and stores the outcome on that
 * document. For every field, the locator is looked up by id in the global locator registry. A
 * field without a locator is reported as a warning and skipped, which leaves any earlier result
 * for it in place. The locator's alternatives become the result, and the first alternative is its
 * value.
 */
using CEActExtraction.Settings;
using CEActExtraction.Settings.ExtractionTypes;
using CECommon;
using CECommon.Interfaces;
using CECommon.Structures;

namespace CEActExtraction
{
    public class Extractor
    {
        private readonly IProgress<ProgressMessage> progress;
        private readonly int processId;
        private readonly CancellationToken ct;

        public Extractor(IProgress<ProgressMessage> progress, int processId, CancellationToken ct)
        {
            this.progress = progress;
            this.processId = processId;
            this.ct = ct;
        }

        public bool IgnoreScripts { get; set; }

        public void ExecuteClassExtraction(WorkflowDocument doc, IDocumentProcess docProcess, ExtractionSettings settings, IFieldPopulator pop, int documentNumber)
        {
            foreach (ExtractionField field in settings.ExtractionFields)
            {
                BaseLocator locator = LocatorsCollection.GetItem(field.LocatorId);
                if (locator == null)
                {
                    progress.Report(new ProgressMessage("Extraction field " + field.Name + " has no existing locator and is skipped", processId, ProgressTypes.Warning));
                    continue;
                }

                // The locator gets a one-document list and the pattern ".*", which lets every
                // candidate through.
                List<IAlternative> alternatives = locator.Execute(field, new List<WorkflowDocument>() { doc }, processId, progress, ct, false, ".*", docProcess, IgnoreScripts);
                doc.ExtractionResults ??= new ExtractionResults();
                // Removing an earlier result with the same name, compared case-insensitively,
                // keeps one result per field when extraction runs again; the replacement is
                // appended, so it moves to the end.
                doc.ExtractionResults.Results.RemoveAll(p => p.ExtractionField.Name.Equals(field.Name, StringComparison.OrdinalIgnoreCase));
                // When there are no alternatives the value is an empty string rather than null,
                // and Alternatives holds the list the locator returned.
                doc.ExtractionResults.Results.Add(new ExtractionResult
                {
                    ExtractionField = field,
                    Value = alternatives.FirstOrDefault()?.Value ?? "",
                    Alternatives = alternatives
                });
            }
        }
    }
}
