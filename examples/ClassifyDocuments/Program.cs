/*
 * Loads classification settings from an XML file, prepares script support, classifies the given
 * files and prints each file name with its assigned type names joined by "|". It returns 1 when
 * there are too few arguments and 0 after a run.
 */
using System.Xml;
using CEActClassification;
using CEActClassification.Settings;
using CECommon;
using CECommon.Interfaces;
using CEScripting;
using ClassifyDocuments;

if (args.Length < 2)
{
    Console.WriteLine("Usage: ClassifyDocuments <settings.xml> <file> [<file> ...]");
    Console.WriteLine("Scripts of the Script condition are read from the folder 'Scripts' beside the settings file.");
    return 1;
}

var xml = new XmlDocument();
xml.Load(args[0]);
// Loading with optional set to false makes any missing element throw instead of taking a default.
var settings = (ClassificationSettings)new ClassificationSettings().LoadFromXml(xml.DocumentElement, false);

Global.ExecutingAssembly = ExecutingAssembly.ActAssembly;
// Scripts are looked for in a "Scripts" folder next to the settings file, and are compiled only
// when that folder exists.
Scripting.SolutionFolder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(args[0])), "Scripts");
Scripting.ProjectId = settings.ProjectId;
if (Directory.Exists(Scripting.SolutionFolder))
{
    await Scripting.GetCompilationAssembly(CancellationToken.None);
}

var process = new FileDocumentProcess(args.Skip(1));
IActivity activity = new Classifier(new ConsoleProgress(), process.ProcessId, CancellationToken.None);
activity.Execute(process, settings, null);

foreach (var doc in process.CurrentExportDocuments)
{
    Console.WriteLine(Path.GetFileName(doc.OriginalFileName) + ": " + string.Join("|", doc.DocumentTypes.Select(p => p.Name)));
}
return 0;
