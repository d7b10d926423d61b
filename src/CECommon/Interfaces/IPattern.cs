/*
 * Small contracts shared by settings objects. They cover saving and loading XML, where LoadFromXml
 * returns the loaded object, and validation that returns a list of ValidateResult for the given
 * parent ids. They also cover Guid identity, migration, and finding or replacing references to
 * scripts and to locator, formatter, rule, database and profile ids. The last contract holds the
 * store, unstore and update steps used by copy and paste.
 */
using System.Xml;
using CECommon.Settings;

namespace CECommon.Interfaces
{
    public interface IPattern
    {
        XmlElement SaveToXml(XmlDocument xml);
        IPattern LoadFromXml(XmlNode xnMain, bool optional);
    }

    public interface IValidate
    {
        List<ValidateResult> Validate(List<Guid> parentIds);
    }

    public interface IGuidIdentified
    {
        Guid Id { get; set; }
    }

    public interface IMigrate
    {
        void Migrate(ConfigMigration migration);
    }

    public interface IItemsFindReplace
    {
        int HasScript(string scriptClass);
        void ReplaceScript(string oldName, string newName);
        bool HasLocatorId(Guid id);
        bool HasFormatterId(Guid id);
        bool HasValidationRuleId(Guid id);
        bool HasDatabaseId(Guid id);
        bool HasProfileId(Guid id);
        void ReplaceLocatorId(Guid oldId, Guid newId);
        void ReplaceFormatterId(Guid oldId, Guid newId);
        void ReplaceValidationRuleId(Guid oldId, Guid newId);
        void ReplaceDatabaseId(Guid oldId, Guid newId);
        void ReplaceProfileId(Guid oldId, Guid newId);
    }

    public interface IItemsCopyPaste
    {
        void StoreItems();
        void UnStoreItems();
        void UpdateFromStored(RulePasteLogic logic);
    }
}
