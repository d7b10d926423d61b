/*
 * Classification scripts derive from this and implement Classify, which receives a document and
 * the candidate type names and returns names.
 */
namespace CEScriptObjects
{
    public abstract class ClassificationScriptBase
    {
        public Action<string> LogInfo { get; set; }
        public Action<string> LogMsg { get; set; }
        public CancellationToken CancellationToken { get; set; }
        public SCProcess Batch { get; set; }

        public abstract List<string> Classify(SCDocument document, List<string> documentTypeNames);
    }
}
