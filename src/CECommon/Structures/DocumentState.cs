/*
 * Records whether a document is Ok or in Error, with a free-text Note.
 */
namespace CECommon.Structures
{
    [Serializable]
    public class DocumentState
    {
        public enum DocumentStates
        {
            Ok,
            Error
        }

        public DocumentStates State { get; set; }
        public string Note { get; set; }
    }
}
