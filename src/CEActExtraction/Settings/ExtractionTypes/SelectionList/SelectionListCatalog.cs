/*
 * Plain data objects for a selection catalog. A catalog holds its own actor ids and a list of
 * processes. Each process has keys, a code, an official title, a path of strings, its own actor
 * ids, and lists of included and excluded actor ids. Every list and nested object starts
 * initialized, so a new instance can be read without null checks; only the strings start as null.
 */
namespace CEActExtraction.Settings.ExtractionTypes.SelectionList
{
    public class SelectionListCatalog
    {
        public string CatalogId { get; set; }
        public string Customer { get; set; }
        public List<string> ActiveActorIds { get; set; } = new List<string>();
        public List<SelectionListProcess> Processes { get; set; } = new List<SelectionListProcess>();
    }

    public class SelectionListProcess
    {
        public string ProcessKey { get; set; }
        public string ParentProcessKey { get; set; }
        public string Code { get; set; }
        public SelectionListOfficial Official { get; set; } = new SelectionListOfficial();
        public List<string> Path { get; set; } = new List<string>();
        public List<string> ActorIds { get; set; } = new List<string>();
        public SelectionListApplicability Applicability { get; set; } = new SelectionListApplicability();
    }

    public class SelectionListOfficial
    {
        public string Title { get; set; }
    }

    public class SelectionListApplicability
    {
        public List<string> IncludedActorIds { get; set; } = new List<string>();
        public List<string> ExcludedActorIds { get; set; } = new List<string>();
    }
}
