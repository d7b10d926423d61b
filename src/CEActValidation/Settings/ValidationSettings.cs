/*
 * Validation configuration: the action for invalid values, whose enum has a single member, and the
 * list of document fields to validate, which starts empty.
 */
namespace CEActValidation.Settings
{
    public enum InvalidValidationActions
    {
        AddInvalidToDocument
    }

    [Serializable]
    public class ValidationSettings
    {
        public ValidationSettings()
        {
            DocumentValFields = new List<ValidationField>();
        }

        public InvalidValidationActions InvalidValidationAction { get; set; }
        public List<ValidationField> DocumentValFields { get; set; }
    }
}
