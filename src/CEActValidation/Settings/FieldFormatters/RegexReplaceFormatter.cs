/*
 * Formatter that replaces every match of Pattern with Replacement: with Pattern "\s+" and
 * Replacement "-", "12 34" becomes "12-34". A null value makes Regex.Replace throw.
 */
using System.Text.RegularExpressions;
using CEActExtraction.Settings;
using CECommon;
using CECommon.Structures;

namespace CEActValidation.Settings.FieldFormatters
{
    [Serializable]
    public class RegexReplaceFormatter : FieldFormatterBase
    {
        public string Pattern { get; set; }
        public string Replacement { get; set; }

        public override string FormatValue(string value, WorkflowDocument doc, ExtractionResult result, CancellationToken ct, SrcApplications application)
        {
            return Regex.Replace(value, Pattern, Replacement);
        }
    }
}
