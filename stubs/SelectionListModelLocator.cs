// Stand-in for the product's selection-list model: a process whose code and title are both in the text is an automatic match, one of them asks for review.
using CEActExtraction.Settings.ExtractionTypes.SelectionList;
using CECommon.Interfaces;

namespace CEActExtraction.Settings.ExtractionTypes
{
    [Serializable]
    public class SelectionListModelLocator : SelectionListLocator
    {
        protected override IClassLocatorResult Result(SelectionListProcess process, int score)
        {
            return new SelectionListModelLocatorResult
            {
                DecisionStatus = score == 2 ? "AutoMatch" : score == 1 ? "Review" : "NoMatch",
                Prediction = process,
                Type = process?.ProcessKey,
                Confidence = score / 2.0
            };
        }
    }

    public class SelectionListModelLocatorResult : IClassLocatorResult
    {
        public string DecisionStatus { get; set; }
        public SelectionListProcess Prediction { get; set; }
        public string Type { get; set; }
        public double Confidence { get; set; }
    }
}
