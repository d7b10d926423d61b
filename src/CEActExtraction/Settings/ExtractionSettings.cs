/*
 * Container for the list of extraction fields; the list starts empty, so it can be iterated
 * without a null check.
 */
namespace CEActExtraction.Settings
{
    [Serializable]
    public class ExtractionSettings
    {
        public ExtractionSettings()
        {
            ExtractionFields = new List<ExtractionField>();
        }

        public List<ExtractionField> ExtractionFields { get; set; }
    }
}
