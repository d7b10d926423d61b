/*
 * Tests of the Classifier's control flow and its simple conditions: the order in which results are
 * applied, multiple matches, error handling, and matching by file name, origin and index in
 * parent. Each test builds patterns with the Build helpers and checks the type names assigned per
 * document or the progress messages.
 */
using CEActClassification.Settings;
using CEActExtraction.Settings;
using CECommon.Structures;
using ClassifyDocuments;
using static ClassificationTests.Build;

namespace ClassificationTests
{
    public class ClassifierTests
    {
        private static ClassificationPattern FileName(string pattern, params ClassificationPattern[] children)
        {
            return Condition<ClassificationTypeFileName>(ClassificationTypes.OriginalFileName, p => p.Pattern = pattern, children);
        }

        private static ClassificationPattern Index(string pages, int step, params ClassificationPattern[] children)
        {
            return Condition<ClassificationTypeIndex>(ClassificationTypes.IndexInParent, p => { p.IndexInParent = pages; p.Step = step; }, children);
        }

        [Fact]
        public void FirstNonOptionalResultStopsThePatternsAndIsReported()
        {
            // All three patterns match doc0.txt. A is optional, so classifying goes on; B is not,
            // so it is added and the third pattern is never reached, giving A|B, while doc1.txt
            // matches none.
            var settings = Settings(FileName("doc0.txt", Result(A, true)), FileName("doc0.txt", Result(B)), FileName("doc0.txt", Result(C)));
            settings.DocumentTypes.AddRange(new[] { A, B, C });
            var process = Process("first", "second");

            var messages = Run(settings, process).Messages.Select(p => p.Message).ToList();

            Assert.Equal(new[] { "Classifying document: doc0.txt", "Result: A|B", "Classifying document: doc1.txt", "Result: No match found" }, messages);
            Assert.Equal(new[] { settings.Id }, process.ProcessedClassificationIds);
            Assert.Equal(new[] { A, B, C }, process.AssignableDocumentTypes);
        }

        [Fact]
        public void MultipleMatchesAreAddedAndDropUnclassified()
        {
            var settings = Settings(All(Result(A)));
            settings.DocumentTypes.Add(A);
            settings.AllowMultipleMatches = true;
            var process = Process("text");
            // The document starts as Unclassified plus C; with multiple matches allowed, A is
            // appended after C and Unclassified is removed.
            process.Attachments[0].DocumentTypes.AddRange(new[] { new DocumentType("Unclassified"), C });

            Run(settings, process);

            Assert.Equal(new[] { C, A }, process.Attachments[0].DocumentTypes);
        }

        [Fact]
        public void ErrorsStopTheRunUnlessTheWorkflowIgnoresErrorDocuments()
        {
            var twoMedia = Process("text");
            // A second medium on the single document makes the whole run throw.
            twoMedia.Attachments[0].Media.Add(new WorkflowMedium { FileName = "second.tif" });
            Assert.StartsWith("Classification is not supported for documents with multiple media", Assert.Throws<Exception>(() => Classify(twoMedia, All(Result(A)))).Message);

            // Result(null) takes the type from the field's value, so doc1 gets B. doc0 has no
            // extraction results, which ends the run with an error until IgnoreErrorDocuments is
            // set; after that, doc0 is marked Error with a note and gets no type.
            var field = Condition<ClassificationTypeField>(ClassificationTypes.ExtractionField, p => p.ExtractionFieldName = "Kind", Result(null));
            var process = Process("no extraction", "extracted");
            process.Attachments[1].ExtractionResults = new ExtractionResults();
            process.Attachments[1].ExtractionResults.Results.Add(new ExtractionResult { ExtractionField = new ExtractionField { Name = "Kind" }, Value = "B", Alternatives = { new Alternative("B") } });
            Assert.Throws<Exception>(() => Classify(process, field));

            process.IgnoreErrorDocuments = true;
            Assert.Equal(new[] { "", "B" }, Classify(process, field));
            Assert.Equal(DocumentState.DocumentStates.Error, process.Attachments[0].DocumentState.State);
            Assert.StartsWith("Extraction results do not exist", process.Attachments[0].DocumentState.Note);
        }

        [Fact]
        public void AllMatchesEveryDocument()
        {
            Assert.Equal(new[] { "A", "A" }, Classify(Process("one", "two"), All(Result(A))));
        }

        [Fact]
        public void OriginalFileNameIsAnchoredAndIgnoresCase()
        {
            // 'doc' does not match doc0.txt, so the pattern has to match the whole name;
            // 'DOC1\.TXT' matches doc1.txt, so case is ignored.
            Assert.Equal(new[] { "", "B" }, Classify(Process("one", "two"), FileName("doc", Result(A)), FileName(@"DOC1\.TXT", Result(B))));
        }

        [Fact]
        public void OriginMatchesTheDocumentsOrigin()
        {
            var process = Process("one", "two");
            process.Attachments[1].OriginType = OriginTypes.Email;
            Assert.Equal(new[] { "", "A" }, Classify(process, Condition<ClassificationTypeOrigin>(ClassificationTypes.Origin, p => p.OriginType = OriginTypes.Email, Result(A))));
        }

        [Fact]
        public void IndexInParentCountsAmongChildrenElseAmongAttachments()
        {
            var process = Process("one", "two", "three", "four");
            var parent = new WorkflowDocument();
            // doc0 becomes its parent's second child, so its index is 2. The others have no parent
            // and count among the attachments from 1: doc1 is 2, doc2 is 3, doc3 is 4. '2-' with
            // step 2 takes 2, 4, 6 and on, hence A, A, nothing, A.
            parent.Children.AddRange(new[] { new WorkflowDocument(), process.Attachments[0] });
            process.Attachments[0].Parent = parent;

            Assert.Equal(new[] { "A", "A", "", "A" }, Classify(process, Index("2-", 2, Result(A))));
            // An index written as '2..4' is rejected, with the bad text quoted in the message.
            Assert.Contains("2..4", Assert.Throws<Exception>(() => Classify(Process("one"), Index("2..4", 1, Result(A)))).Message);
        }
    }
}
