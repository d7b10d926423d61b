/*
 * Assigns document types to each document in the current export set by running the configured
 * classification patterns against it, then extracts and validates fields for each assigned type.
 * Execute first records the settings id and merges types and their assigned fields into the
 * process's assignable list. It then walks every document through the patterns, replacing or
 * extending its types depending on AllowMultipleMatches. A second pass builds per-type extraction
 * settings from GetMappedFields, runs the extractor with a running document number, and validates
 * the mapped fields. A classification error can mark just that document as errored when the
 * workflow ignores error documents.
 */
using System;
using System.Collections.Generic;
using CEActExtraction;
using CEActExtraction.Settings;
using CEActExtraction.Settings.ExtractionTypes;
using CEActValidation;
using CEActValidation.Settings;
using CECommon.Interfaces;
using CECommon.Settings;
using CECommon.Structures;
using System.Linq;
using System.Threading;
using CECommon;

namespace CEActClassification;

public class Classifier : IActivity, IDisposable
{
    private readonly IProgress<ProgressMessage> progress;
    private readonly int processId;
    private readonly CancellationToken ct;

    private List<ClassLocator> ExecutedClassifiers;

    public Classifier(IProgress<ProgressMessage> progress, int processId, CancellationToken ct)
    {
        this.progress = progress;
        this.processId = processId;
        this.ct = ct;
    }

    public bool Execute(IDocumentProcess docProcess, SettingsProfile baseSettings, IFieldPopulator pop)
    {
        var settings = baseSettings as Settings.ClassificationSettings;
        docProcess.ProcessedClassificationIds.Add(settings.Id);
        
        ExecutedClassifiers = new List<ClassLocator>();
        PopulateAssignableDocTypes(docProcess, settings);
        var docs = docProcess.CurrentExportDocuments;
        var allTypes = settings.DocumentTypesAll;
        foreach (var doc in docs)
        {
            // This check sits outside the try block, so it is never turned into an errored
            // document and propagates regardless of IgnoreErrorDocuments.
            if (doc.Media.Count > 1)
            {
                throw new Exception(
                    "Classification is not supported for documents with multiple media. Please merge media first.");
            }

            try
            {
                var fileFound = false;

                var doctypes = new List<Settings.ClassificationTypeResult>();
                foreach (var medium in doc.Media)
                {
                    progress.Report(new ProgressMessage("Classifying document: " + System.IO.Path.GetFileName(medium.FileName), processId,
                        ProgressTypes.Log));
                    // Patterns are tried in order; results ending in an optional result are kept
                    // and the search continues, while a non-optional last result stops it.
                    // Example: pattern A yields an optional hit, pattern B a required one, so
                    // doctypes holds both and no later pattern runs.
                    foreach (var pattern in settings.Patterns)
                    {
                        var res = pattern.GetClassificationResult(doc, progress, ct, settings.ProjectId,docProcess, allTypes);
                        if (res.Any())
                        {
                            doctypes.AddRange(res);
                            if (!res.Last().IsOptionalResult)
                            {
                                break;
                            }
                        }
                    }
                    if (doctypes.Any())
                    {
                        // With multiple matches allowed, only the "Unclassified" entry is dropped
                        // and the new types are appended to any already present; otherwise the
                        // list is replaced. First throws if a result id is missing from
                        // DocumentTypesAll, which lands in the catch below.
                        if (settings.AllowMultipleMatches)
                        {
                            doc.DocumentTypes.RemoveAll(p => p.Name.Equals("Unclassified"));
                            doc.DocumentTypes.AddRange(doctypes.Select(p =>
                                allTypes.First(q => q.Id == p.DocumentTypeId)));
                            fileFound = true;
                        }
                        else
                        {
                            doc.DocumentTypes.Clear();
                            doc.DocumentTypes.AddRange(doctypes.Select(p =>
                                allTypes.First(q => q.Id == p.DocumentTypeId)));
                            fileFound = true;
                            break;
                        }
                    }

                    if (fileFound)
                    {
                        break;
                    }
                }
                if (!fileFound)
                {
                    progress.Report(new ProgressMessage("Result: No match found", processId, ProgressTypes.Log));
                }
                else
                {
                    progress.Report(new ProgressMessage(
                        "Result: " + string.Join("|", doc.DocumentTypes.Select(p => p.Name)), processId,
                        ProgressTypes.Log));
                }
            }
            catch (Exception exception)
            {
                // The document is marked Error and skipped only when the workflow ignores error
                // documents and some other document exists; a lone document, or a missing
                // workflow, rethrows and aborts Execute. Errored documents are not removed from
                // docs, so they still reach the extraction loop.
                if (docProcess.ISelectedWorkflow?.IgnoreErrorDocuments ?? false)
                {
                    if (docProcess.AllExportDocuments.Any(p => p != doc))
                    {
                        doc.DocumentState.State = DocumentState.DocumentStates.Error;
                        doc.DocumentState.Note = exception.Message;
                        progress.Report(new ProgressMessage(
                            "Error processing file: " + doc.Media[0].FileName +
                            ". File will be ignored from further processing. Message: " + exception.Message,
                            docProcess.ProcessId, ProgressTypes.Warning));
                    }
                    else
                    {
                        throw;
                    }
                }
                else
                {
                    throw;
                }
            }
        }

        #region Extraction

        // The counter runs across all documents and all their types, so a first document with two
        // types uses numbers 1 and 2 and the next starts at 3.
        var documentNumber = 1;
        foreach (var curdoc in docs)
        {
            foreach (var doctype in curdoc.DocumentTypes)
            {
                // Fresh settings per type hold only the fields mapped to that type, and scripts
                // are switched off for this extraction.
                var es = new CEActExtraction.Settings.ExtractionSettings();
                var fields = GetMappedFields(settings, doctype);
                es.ExtractionFields.AddRange(fields.Select(p => p.ExtractionField));
                var ext = new CEActExtraction.Extractor(progress, processId, ct);
                ext.IgnoreScripts = true;
                ext.ExecuteClassExtraction(curdoc, docProcess, es, pop,documentNumber++);
                
                //Validate

                var vset = new ValidationSettings();
                // Only mapped fields that carry a ValidationField are validated, and invalid
                // values are recorded on the document.
                vset.InvalidValidationAction = InvalidValidationActions.AddInvalidToDocument;
                foreach (var field in fields)
                {
                    if (field.ValidationField != null)
                    {
                        vset.DocumentValFields.Add(field.ValidationField);
                    }
                }
                var validator = new Validator(progress, processId, ct);
                validator.ValidateFields(vset, curdoc.ExtractionResults, curdoc, vset.DocumentValFields, false, docProcess);
            }
        }
        #endregion

        return true;
    }

    /// <summary>
    /// Builds the chain from the assigned type up through ParentId, looking parents up in both type
    /// lists; Guid.Empty or an unknown parent ends the walk. Without a type in the chain whose name
    /// starts with the RootPrefix (case-insensitive), only the assigned type's own fields are
    /// returned. Otherwise fields of the whole chain are merged by name, case-insensitively,
    /// keeping the first seen, so the child wins: child "Total" plus parent "total" and "Date"
    /// gives the child's Total and the parent's Date.
    /// </summary>
    private static List<DocumentTypeField>? GetMappedFields(Settings.ClassificationSettings settings, DocumentType assignedType)
    {
        var docTypes = settings.DocumentTypes.Concat(settings.DocumentTypesAll).ToList();
        var typesInHierarchy = new List<DocumentType>();
        DocumentType? current = assignedType;
        while (current is not null)
        {
            typesInHierarchy.Add(current);
            current = current.ParentId == Guid.Empty
                ? null
                : docTypes.FirstOrDefault(type => type.Id == current.ParentId);
        }

        var hasSelectionListRulesForType = typesInHierarchy.Any(type =>
            type.Name.StartsWith(Settings.SelectionListDocumentTypeSynchronizer.RootPrefix,
                StringComparison.OrdinalIgnoreCase));

        if (!hasSelectionListRulesForType)
        {
            return assignedType.DocumentTypeFields;
        }

        return typesInHierarchy
            .SelectMany(type => type.DocumentTypeFields)
            .GroupBy(field => field.Name, StringComparer.OrdinalIgnoreCase)
            .Select(group => group.First())
            .ToList();
    }

    /// <summary>
    /// Adds each type from DocumentTypesAll to the process's assignable list unless one with the
    /// same name (case-insensitive) is present. Then, for each currently assigned type found by id
    /// in that list, copies its assigned fields onto the settings type when no field of that name
    /// exists, so the settings objects are changed in place.
    /// </summary>
    private void PopulateAssignableDocTypes(IDocumentProcess docProcess, Settings.ClassificationSettings settings)
    {
        foreach (var docType in settings.DocumentTypesAll)
        {
            if (!docProcess.AssignableDocumentTypes.Any(p => p.Name.Equals(docType.Name, StringComparison.OrdinalIgnoreCase)))
            {
                docProcess.AssignableDocumentTypes.Add(docType);
            }

            foreach (var assType in docProcess.CurrentAssignedDocumentTypes)
            {
                var assocType = docProcess.AssignableDocumentTypes.FirstOrDefault(p => p.Id.Equals(assType.Id));
                if (assocType != null)
                {
                    foreach (var field in assocType.AssignedFields)
                    {
                        if (!docType.AssignedFields.Any(p =>
                                p.Name.Equals(field.Name, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            docType.AssignedFields.Add(field);
                        }
                    }
                }
            }
        }
    }

    public void Dispose()
    {
    }
}
