/*
 * Documents and document types that a run works on, plus the selected workflow's setting for error
 * documents. FileDocumentProcess implements both interfaces and returns itself as the workflow.
 */
using CECommon.Structures;

namespace CECommon.Interfaces
{
    public interface IDocumentProcess
    {
        int ProcessId { get; }
        List<Guid> ProcessedClassificationIds { get; }
        List<WorkflowDocument> CurrentExportDocuments { get; }
        List<WorkflowDocument> AllExportDocuments { get; }
        List<WorkflowDocument> Attachments { get; }
        List<DocumentType> AssignableDocumentTypes { get; }
        List<DocumentType> CurrentAssignedDocumentTypes { get; }
        IWorkflow ISelectedWorkflow { get; }
    }

    public interface IWorkflow
    {
        bool IgnoreErrorDocuments { get; }
    }
}
