/*
 * Holds one document moving through the workflow: its media files, assigned document types, state
 * and extraction results, plus parent and child links that form a document tree.
 */
using CEActExtraction.Settings;

namespace CECommon.Structures
{
    [Serializable]
    public class WorkflowDocument
    {
        /// <summary>
        /// The lists and DocumentState are created here, while ExtractionResults and Parent stay
        /// null until assigned.
        /// </summary>
        public WorkflowDocument()
        {
            Media = new List<WorkflowMedium>();
            DocumentTypes = new List<DocumentType>();
            DocumentState = new DocumentState();
            Children = new List<WorkflowDocument>();
        }

        public List<WorkflowMedium> Media { get; set; }
        public List<DocumentType> DocumentTypes { get; set; }
        public DocumentState DocumentState { get; set; }
        public ExtractionResults ExtractionResults { get; set; }
        public OriginTypes OriginType { get; set; }
        public WorkflowDocument Parent { get; set; }
        public List<WorkflowDocument> Children { get; set; }
        public string OriginalFileName { get; set; }
        public string StoredFullName { get; set; }
    }

    [Serializable]
    public class WorkflowMedium
    {
        public string FileName { get; set; }
    }
}
