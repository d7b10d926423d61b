/*
 * Base class and registry for locators, the objects that produce candidate values for an
 * extraction field. Subclasses implement Execute, and LocatorsCollection is the process-wide id
 * lookup that the extractor reads.
 */
using System.Text.RegularExpressions;
using CECommon;
using CECommon.Interfaces;
using CECommon.Settings;
using CECommon.Structures;

namespace CEActExtraction.Settings.ExtractionTypes
{
    [Serializable]
    public abstract class BaseLocator : ILocator
    {
        public Guid Id { get; set; }
        public string Name { get; set; }

        public abstract List<IAlternative> Execute(ExtractionField field, List<WorkflowDocument> docs, int processId, IProgress<ProgressMessage> progress,
            CancellationToken ct, bool testMode, string regex, IDocumentProcess docProcess, bool ignoreScripts);

        public virtual void UpdateFromStored(RulePasteLogic logic)
        {
        }

        /// <summary>
        /// Keeps each value in which the pattern matches anywhere, because IsMatch is not anchored:
        /// with "\d+", "A12" is kept and "AB" is dropped. The input order is preserved.
        /// </summary>
        protected static List<IAlternative> Matching(IEnumerable<string> values, string regex)
        {
            return values.Where(p => Regex.IsMatch(p, regex)).Select(p => new Alternative(p)).ToList<IAlternative>();
        }
    }

    public interface IClassificationLocator : ILocator
    {
        List<IClassLocatorResult> Results { get; }
        List<LocatorField> Fields { get; }
    }

    [Serializable]
    public class LocatorField
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public class LocatorsCollection : ItemsCollection<BaseLocator>
    {
    }
}
