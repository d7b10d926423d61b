/*
 * Wraps file paths as a document process the classifier can run on, and prints progress to the
 * console. The constructor turns each path into one document with a single medium that points at
 * its absolute path. It then adds those same document objects to the attachment, current-export
 * and all-export lists, so a change made through one list shows in the others. The process also
 * serves as its own workflow, and its process id is fixed at 1.
 */
using CECommon;
using CECommon.Interfaces;
using CECommon.Structures;

namespace ClassifyDocuments
{
    public class FileDocumentProcess : IDocumentProcess, IWorkflow
    {
        public FileDocumentProcess(IEnumerable<string> files)
        {
            // Paths are taken as given, so a path listed twice yields two separate documents.
            foreach (string file in files)
            {
                // Path.GetFullPath resolves a relative path against the current working directory.
                var doc = new WorkflowDocument
                {
                    OriginalFileName = file,
                    StoredFullName = Path.GetFullPath(file),
                    OriginType = OriginTypes.FileImport
                };
                doc.Media.Add(new WorkflowMedium { FileName = doc.StoredFullName });
                Attachments.Add(doc);
            }
            CurrentExportDocuments.AddRange(Attachments);
            AllExportDocuments.AddRange(Attachments);
        }

        public int ProcessId { get; } = 1;
        public List<Guid> ProcessedClassificationIds { get; } = new List<Guid>();
        public List<WorkflowDocument> CurrentExportDocuments { get; } = new List<WorkflowDocument>();
        public List<WorkflowDocument> AllExportDocuments { get; } = new List<WorkflowDocument>();
        public List<WorkflowDocument> Attachments { get; } = new List<WorkflowDocument>();
        public List<DocumentType> AssignableDocumentTypes { get; } = new List<DocumentType>();
        public List<DocumentType> CurrentAssignedDocumentTypes { get; } = new List<DocumentType>();
        public IWorkflow ISelectedWorkflow => this;
        public bool IgnoreErrorDocuments { get; set; }
    }

    /// <summary>
    /// Keeps every reported message and also writes it to the console as "[Type] text".
    /// </summary>
    public class ConsoleProgress : IProgress<ProgressMessage>
    {
        public List<ProgressMessage> Messages { get; } = new List<ProgressMessage>();

        public void Report(ProgressMessage value)
        {
            Messages.Add(value);
            Console.WriteLine("[" + value.Type + "] " + value.Message);
        }
    }
}
