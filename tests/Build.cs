/*
 * Helpers shared by the classification tests. They build trees of condition and result patterns
 * and write each document's text to a file in one temporary folder. They also run the Classifier
 * over a FileDocumentProcess, read back the assigned type names and round-trip settings through
 * XML. Test parallelization is off for the whole assembly because every test writes doc0.txt,
 * doc1.txt and so on into the same Folder, and several tests set shared static state.
 */
using System.Xml;
using CEActClassification;
using CEActClassification.Settings;
using CECommon.Settings;
using CECommon.Structures;
using ClassifyDocuments;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ClassificationTests
{
    internal static class Build
    {
        /// <summary>
        /// Created once, on first use of the class; later tests overwrite files of the same name.
        /// </summary>
        public static readonly string Folder = Directory.CreateTempSubdirectory("ceclass").FullName;
        public static readonly DocumentType A = new DocumentType("A"), B = new DocumentType("B"), C = new DocumentType("C");

        /// <summary>
        /// Setting ClassificationType first makes ClassificationTypeObject hold the settings object
        /// that set then fills; the cast assumes that object is a T.
        /// </summary>
        public static ClassificationPattern Condition<T>(ClassificationTypes type, Action<T> set, params ClassificationPattern[] children)
            where T : ActivityProcessType
        {
            var pattern = new ClassificationPattern { MatchLogic = MatchLogic.CONDITION, ClassificationType = type };
            set((T)pattern.ClassificationTypeObject);
            pattern.Patterns.AddRange(children);
            return pattern;
        }

        public static ClassificationPattern All(params ClassificationPattern[] children)
        {
            return Condition<ClassificationTypeAll>(ClassificationTypes.All, p => { }, children);
        }

        /// <summary>
        /// A null type maps to Guid.Empty; the tests use Result(null) where the type name comes
        /// from the condition's own value.
        /// </summary>
        public static ClassificationPattern Result(DocumentType type, bool optional = false)
        {
            return new ClassificationPattern
            {
                MatchLogic = MatchLogic.RESULT,
                ClassificationTypeObject = new ClassificationTypeResult { DocumentTypeId = type?.Id ?? Guid.Empty, IsOptionalResult = optional }
            };
        }

        public static ClassificationSettings Settings(params ClassificationPattern[] patterns)
        {
            var settings = new ClassificationSettings { Id = Guid.NewGuid(), ProjectId = Guid.NewGuid() };
            settings.Patterns.AddRange(patterns);
            return settings;
        }

        public static string File(string name, string text)
        {
            string path = Path.Combine(Folder, name);
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        public static FileDocumentProcess Process(params string[] texts)
        {
            // Each text becomes doc{index}.txt, so the first document is always doc0.txt.
            return new FileDocumentProcess(texts.Select((p, i) => File("doc" + i + ".txt", p)));
        }

        public static ConsoleProgress Run(ClassificationSettings settings, FileDocumentProcess process)
        {
            var progress = new ConsoleProgress();
            new Classifier(progress, process.ProcessId, CancellationToken.None).Execute(process, settings, null);
            return progress;
        }

        /// <summary>
        /// Adds A, B and C as types and returns, per export document, its type names joined by '|',
        /// or an empty string when it got none.
        /// </summary>
        public static List<string> Classify(FileDocumentProcess process, params ClassificationPattern[] patterns)
        {
            var settings = Settings(patterns);
            settings.DocumentTypes.AddRange(new[] { A, B, C });
            Run(settings, process);
            return process.CurrentExportDocuments.Select(p => string.Join("|", p.DocumentTypes.Select(q => q.Name))).ToList();
        }

        public static string Xml(ClassificationSettings settings)
        {
            var xml = new XmlDocument();
            xml.AppendChild(settings.SaveToXml(xml));
            return xml.OuterXml;
        }

        public static ClassificationSettings Load(string xmlText)
        {
            var xml = new XmlDocument();
            xml.LoadXml(xmlText);
            return (ClassificationSettings)new ClassificationSettings().LoadFromXml(xml.DocumentElement, false);
        }
    }
}
