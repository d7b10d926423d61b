// Stand-in for the product's OCR: the text of a document is its media files read as text.
namespace CECommon.Structures
{
    public static class DocumentText
    {
        public static string Read(WorkflowDocument doc)
        {
            return string.Join(Environment.NewLine, doc.Media.Select(p => File.ReadAllText(p.FileName)));
        }
    }
}
