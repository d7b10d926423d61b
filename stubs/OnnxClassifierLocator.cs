// Stand-in for the product's ONNX/BERT document classifier: decides on the label that occurs most often in the document's text.
using CECommon;
using CECommon.Interfaces;
using CECommon.Structures;

namespace CEActExtraction.Settings.ExtractionTypes
{
    [Serializable]
    public class OnnxClassifierLocator : ClassLocator
    {
        public IClassifierDecisionResult ExecuteClassification(WorkflowDocument doc, int processId, IProgress<ProgressMessage> progress, CancellationToken ct,
            IDocumentProcess docProcess)
        {
            return Best(Count(new List<WorkflowDocument> { doc }));
        }
    }
}
