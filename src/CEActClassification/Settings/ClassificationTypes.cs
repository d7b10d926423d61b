/*
 * Defines the classification kinds, with one member given display text through the ComponentModel
 * Description attribute.
 */
using System.ComponentModel;

namespace CEActClassification.Settings
{
    public enum ClassificationTypes
    {
        Locator,
        /// <summary>
        /// Setting 2 leaves 1 unused, so Origin is 3 and All is 8.
        /// </summary>
        ExtractionField = 2,
        Origin,
        [Description("Original Filename")]
        OriginalFileName,
        Script,
        IndexInParent,
        Classifier,
        All
    }
}
