/*
 * Tests of the script condition, where a class deriving from ClassificationScriptBase in a
 * scripting solution returns type names. Each Solution call points Scripting at a fresh temporary
 * folder holding one script. Global.ExecutingAssembly chooses whether the solution is compiled on
 * demand (Designer) or taken from a compilation built beforehand (ActAssembly).
 */
using CEActClassification.Settings;
using CECommon;
using CEScripting;
using static ClassificationTests.Build;

namespace ClassificationTests
{
    public class ScriptTests
    {
        private const string Header = "using System.Collections.Generic;\nusing CEScriptObjects;\npublic class ";

        private static ClassificationPattern Script(string className)
        {
            return Condition<ClassificationTypeScript>(ClassificationTypes.Script, p => p.ScriptClass = className, Result(null));
        }

        private static void Solution(string className, string body)
        {
            Scripting.SolutionFolder = Directory.CreateTempSubdirectory("scripts").FullName;
            Scripting.AddDocument(ClassificationTypeScript.FolderName, className, Header + className + " : ClassificationScriptBase\n{\n" + body + "\n}\n", false, false);
        }

        [Fact]
        public void ScriptReturnsTypesCompiledOnDemandOrPreloaded()
        {
            Solution("TextAsType", "public override List<string> Classify(SCDocument document, List<string> names) { return new List<string> { document.Text.Trim() }; }");
            Global.ExecutingAssembly = ExecutingAssembly.Designer;

            // The class name is matched ignoring case; a returned name that is not a type, or a
            // class missing from the solution, throws.
            Assert.Equal(new[] { "A", "B" }, Classify(Process("A", "B"), Script("textastype")));
            Assert.Equal("Returned script documentType Nope does not exist", Assert.Throws<Exception>(() => Classify(Process("Nope"), Script("TextAsType"))).Message);
            Assert.Equal("Script classification 'Missing' has no corresponding class in scripting solution", Assert.Throws<Exception>(() => Classify(Process("A"), Script("Missing"))).Message);

            // Only B is a type here, and the compilation is built and awaited before switching to
            // ActAssembly, so the run uses that preloaded assembly.
            var settings = Settings(Script("TextAsType"));
            settings.DocumentTypes.Add(B);
            Scripting.ProjectId = settings.ProjectId;
            Scripting.GetCompilationAssembly(CancellationToken.None).Wait();
            Global.ExecutingAssembly = ExecutingAssembly.ActAssembly;
            var process = Process("B");
            Run(settings, process);

            Assert.Equal(new[] { B }, process.Attachments[0].DocumentTypes);
            Assert.Empty(((ClassificationTypeScript)settings.Patterns[0].ClassificationTypeObject).Validate());
            Assert.Equal("Classification script class is selected but cannot be found in the script solution.", Assert.Single(new ClassificationTypeScript { ScriptClass = "Missing" }.Validate()).ErrString);
        }

        [Fact]
        public void ScriptThatDoesNotCompileGivesTheCompilersMessage()
        {
            Solution("Broken", "public override List<string> Classify(SCDocument document, List<string> names) { return null }");
            Global.ExecutingAssembly = ExecutingAssembly.Designer;

            // The missing semicolon makes compilation fail, and the compiler's message arrives
            // inside an AggregateException.
            Assert.Contains("error CS1002: ; expected", Assert.Throws<AggregateException>(() => Classify(Process("A"), Script("Broken"))).Message);
        }
    }
}
