/*
 * Paste modes passed to UpdateFromStored, and an empty argument type used for migration.
 */
namespace CECommon.Settings
{
    public enum RulePasteLogic
    {
        New,
        Copy,
        Overwrite
    }

    [Serializable]
    public class ConfigMigration
    {
    }
}
