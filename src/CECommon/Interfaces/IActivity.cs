/*
 * Contract for a runnable step that takes a document process, settings and an optional field
 * populator.
 */
using CECommon.Settings;

namespace CECommon.Interfaces
{
    public interface IActivity
    {
        bool Execute(IDocumentProcess docProcess, SettingsProfile baseSettings, IFieldPopulator pop);
    }
}
