/*
 * Lists the source applications; CLASSIFICATION is the only member.
 */
namespace CECommon
{
    public enum SrcApplications
    {
        CLASSIFICATION
    }
}
