/*
 * Rule that passes when Pattern matches anywhere in the value; a null value is tested as empty
 * text.
 */
using System.Text.RegularExpressions;

namespace CEActValidation.Settings.ValidationRules
{
    [Serializable]
    public class RegexValidationRule : ValidationRuleBase
    {
        public string Pattern { get; set; }

        protected override bool IsValid(string value)
        {
            return Regex.IsMatch(value ?? "", Pattern);
        }
    }
}
