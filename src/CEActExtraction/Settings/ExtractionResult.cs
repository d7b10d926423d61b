/*
 * Holds what extraction found for one field: the chosen value, the field it belongs to, the
 * candidate alternatives and a validity flag that validation overwrites. A new result starts
 * valid, with an empty list of alternatives.
 */
using CECommon.Interfaces;

namespace CEActExtraction.Settings
{
    [Serializable]
    public class ExtractionResult
    {
        public ExtractionResult()
        {
            Alternatives = new List<IAlternative>();
            IsValid = true;
        }

        public string Value { get; set; }
        public ExtractionField ExtractionField { get; set; }
        public List<IAlternative> Alternatives { get; set; }
        public bool IsValid { get; set; }

        /// <summary>
        /// The copy gets new Alternative objects holding the same strings, so formatting the copy
        /// does not change the original; the ExtractionField reference is shared, and every
        /// IAlternative type becomes a plain Alternative.
        /// </summary>
        public ExtractionResult Clone()
        {
            return new ExtractionResult
            {
                Value = Value,
                ExtractionField = ExtractionField,
                IsValid = IsValid,
                Alternatives = Alternatives.Select(p => new Alternative(p.Value)).ToList<IAlternative>()
            };
        }
    }

    [Serializable]
    public class ExtractionResults
    {
        public ExtractionResults()
        {
            Results = new List<ExtractionResult>();
        }

        public List<ExtractionResult> Results { get; set; }
    }

    [Serializable]
    public class Alternative : IAlternative
    {
        public Alternative(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}
