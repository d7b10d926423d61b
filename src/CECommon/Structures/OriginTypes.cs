/*
 * Names how a document entered the system: file import, scan or email.
 */
namespace CECommon.Structures
{
    public enum OriginTypes
    {
        FileImport,
        Scan,
        Email
    }
}
