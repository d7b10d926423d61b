/*
 * Manages a folder of C# script files and compiles them at run time with Roslyn. SolutionFolder
 * must be set before any call, because every path is built under it; ProjectId only names the
 * compiled assembly. Each file is looked up as className.cs, so a class name is also its file
 * name.
 */
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace CEScripting
{
    public static class Scripting
    {
        public static string SolutionFolder { get; set; }
        public static Guid ProjectId { get; set; }

        public static bool ClassNameExists(string className)
        {
            // Searches all subfolders, so a match anywhere counts.
            return Directory.EnumerateFiles(SolutionFolder, className + ".cs", SearchOption.AllDirectories).Any();
        }

        public static string DocumentLoadAndGetText(string className, string folderName, string subFolder, bool openIfClosed, bool closeAfterLoad)
        {
            return File.ReadAllText(DocumentPath(Path.Combine(folderName, subFolder), className));
        }

        /// <summary>
        /// When copy is set, numbered names are tried from 2 until no file exists. With Foo.cs and
        /// Foo2.cs present the result is Foo3, and the class declaration in the text is renamed to
        /// match. Otherwise the name is kept and any existing file is overwritten.
        /// </summary>
        public static string AddDocument(string folderName, string className, string text, bool copy, bool openDocument)
        {
            string name = className;
            for (int i = 2; copy && File.Exists(DocumentPath(folderName, name)); i++)
            {
                name = className + i;
            }

            Directory.CreateDirectory(Path.Combine(SolutionFolder, folderName));
            OverwriteDocument(folderName, name, Regex.Replace(text, @"\bclass\s+" + Regex.Escape(className) + @"\b", "class " + name));
            return name;
        }

        public static void OverwriteDocument(string folderName, string className, string text)
        {
            File.WriteAllText(DocumentPath(folderName, className), text);
        }

        public static Task<Assembly> GetCompilationAssembly(CancellationToken ct)
        {
            return Task.Run(() =>
            {
                // Every .cs file under the folder is parsed, and the whole set is compiled against
                // the runtime's platform assemblies plus this library, with duplicates removed.
                var trees = Directory.EnumerateFiles(SolutionFolder, "*.cs", SearchOption.AllDirectories)
                    .Select(p => CSharpSyntaxTree.ParseText(File.ReadAllText(p), path: p, cancellationToken: ct));
                var references = ((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES")).Split(Path.PathSeparator)
                    .Append(typeof(Scripting).Assembly.Location).Distinct()
                    .Select(p => MetadataReference.CreateFromFile(p));
                var compilation = CSharpCompilation.Create("CEScripts." + ProjectId, trees, references,
                    new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));

                using var stream = new MemoryStream();
                var emitResult = compilation.Emit(stream, cancellationToken: ct);
                // On failure the exception lists only the error diagnostics. On success the image
                // is loaded from memory, so no assembly file is written.
                if (!emitResult.Success)
                {
                    throw new Exception("Script solution does not compile: " + string.Join(Environment.NewLine,
                        emitResult.Diagnostics.Where(p => p.Severity == DiagnosticSeverity.Error)));
                }
                return Assembly.Load(stream.ToArray());
            }, ct);
        }

        private static string DocumentPath(string folderName, string className)
        {
            return Path.Combine(SolutionFolder, folderName, className + ".cs");
        }
    }
}
