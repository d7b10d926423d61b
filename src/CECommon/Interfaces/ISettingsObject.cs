/*
 * Marker interface for settings objects; it has no members.
 */
namespace CECommon.Interfaces
{
    public interface ISettingsObject
    {
    }
}
