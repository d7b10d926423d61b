/*
 * ExtractionField saves these enums as integers, so the member order must stay stable.
 */
namespace CEActExtraction.Settings
{
    public enum SearchTypes
    {
        SelectionList,
        SelectionListModel
    }

    public enum FieldTypes
    {
        String
    }
}
