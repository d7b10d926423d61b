/*
 * One validation message with a weight that defaults to Error; the text can change later, but the
 * weight cannot.
 */
namespace CECommon.Interfaces
{
    public class ValidateResult
    {
        public enum Weights
        {
            Error,
            Configuration
        }

        public ValidateResult(string errString, Weights weight = Weights.Error)
        {
            ErrString = errString;
            Weight = weight;
        }

        public string ErrString { get; set; }
        public Weights Weight { get; }
    }
}
