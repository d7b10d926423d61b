/*
 * Exposes a workflow document to scripts as read-only; Text calls DocumentText.Read on every
 * access and nothing is cached here.
 */
using CECommon.Structures;

namespace CEScriptObjects
{
    public class SCDocument
    {
        private readonly WorkflowDocument doc;

        public SCDocument(WorkflowDocument doc)
        {
            this.doc = doc;
        }

        public string OriginalFileName => doc.OriginalFileName;

        public string Text => DocumentText.Read(doc);
    }
}
