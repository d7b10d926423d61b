/*
 * Holds one node of a tree of classification rules and decides which document types a workflow
 * document belongs to. A node either checks a condition (locator hits, an extraction field value,
 * origin, position among siblings, file name, a script or a classifier model) or returns a fixed
 * result. GetClassificationResult first tests the node's own condition with IsConditionValid, then
 * either builds results from the document types the condition produced or asks each child node in
 * turn. Setting MatchLogic or ClassificationType swaps ClassificationTypeObject for a fresh
 * settings object, so the XML loader sets them in a fixed order before loading that object. The
 * remaining methods walk the whole tree to save, validate, copy, or find and rewrite references to
 * scripts, locators, formatters and validation rules.
 */
using CECommon.Structures;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Text.RegularExpressions;
using System.Xml;
using CECommon.Interfaces;
using CECommon.Settings;
using CECommon;
using CEScripting;
using System.Diagnostics.CodeAnalysis;
using CEActValidation.Settings;
using CEActExtraction.Settings.ExtractionTypes;

namespace CEActClassification.Settings
{
    /// <summary>
    /// A pattern structure for the purpose of detecting specific document types
    /// </summary>
   [Serializable]
    public class ClassificationPattern : IPattern, IValidate, IGuidIdentified, IMigrate, IItemsFindReplace, IItemsCopyPaste
    {
        /// <summary>
        /// The way in which the result is selected
        /// and which decision is made on what logic
        /// </summary>
        private MatchLogic logic;
        /// <summary>
        /// Class type for detecting the type of the document 
        /// and it's available options
        /// </summary>
        private ClassificationTypes classificationType;

        /// <summary>
        /// Class constructor
        /// </summary>
        public ClassificationPattern()
        {
            // Only the child list is created here; ClassificationTypeObject stays null until
            // MatchLogic or ClassificationType is assigned, and the other methods call into it
            // without a null check.
            Patterns = new List<ClassificationPattern>();
        }
        /// <summary>
        /// GUid Identifier for current object
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Class type as enum string for detecting the type of the document 
        /// and it's available options
        /// </summary>
        public string PatternTypeString
        {
            get
            {
                // Returns the enum member name, such as "Locator", rather than the number that
                // SaveToXml writes.
                return ClassificationType.ToString();
            }
            set
            {
                // Enum.Parse throws on a name that is not a ClassificationTypes member, and the
                // value goes through the ClassificationType setter, so a changed type replaces
                // ClassificationTypeObject and drops its old settings.
                ClassificationType = Enum.Parse<ClassificationTypes>(value);
            }
        }

        /// <summary>
        /// The that which the result is selected
        /// and which decision is made on what logic
        /// </summary>
        public MatchLogic MatchLogic
        {
            get
            {
                return logic;
            }
            set
            {
                // An existing ClassificationTypeResult is kept, so setting RESULT again does not
                // lose the mapped document type; classificationType itself is left unchanged in
                // this branch.
                if (value == MatchLogic.RESULT)
                {
                    if (ClassificationTypeObject is ClassificationTypeResult == false)
                    {
                        ClassificationTypeObject = new ClassificationTypeResult();
                    }
                }
                else
                {
                    // Any non-RESULT logic resets the condition to All and drops the old condition
                    // settings, so MatchLogic must be set before ClassificationType; LoadFromXml
                    // keeps that order.
                    ClassificationType = ClassificationTypes.All;
                    // This extra check is needed because the ClassificationType setter does
                    // nothing when the type is already All, which can leave a
                    // ClassificationTypeResult or null object in place.
                    if (ClassificationTypeObject is ClassificationTypeAll == false)
                    {
                        ClassificationTypeObject = new ClassificationTypeAll();
                    }
                }

                logic = value;
            }
        }
        /// <summary>
        /// List of child patterns to load
        /// </summary>
        public List<ClassificationPattern> Patterns { get; set; }

        /// <summary>
        /// Class type for detecting the type of the document 
        /// and it's available options
        /// </summary>
        public ClassificationTypes ClassificationType
        {
            get
            {
                return classificationType;
            }
            set
            {
                // Assigning the value already held is a no-op, so the configured object survives;
                // it also means the object stays null if the first assignment equals the field's
                // default.
                if (classificationType != value)
                {
                    classificationType = value;
                    // Each real change builds a new, empty settings object for the chosen type;
                    // nothing carries over from the previous type.
                    switch (classificationType)
                    {
                        case ClassificationTypes.Locator:
                            ClassificationTypeObject = new ClassificationTypeLocator();
                            break;
                        case ClassificationTypes.ExtractionField:
                            ClassificationTypeObject = new ClassificationTypeField();
                            break;
                        case ClassificationTypes.Origin:
                            ClassificationTypeObject = new ClassificationTypeOrigin();
                            break;
                        case ClassificationTypes.IndexInParent:
                            ClassificationTypeObject = new ClassificationTypeIndex();
                            break;
                        case ClassificationTypes.OriginalFileName:
                            ClassificationTypeObject = new ClassificationTypeFileName();
                            break;
                        case ClassificationTypes.Script:
                            ClassificationTypeObject = new ClassificationTypeScript();
                            break;
                        case ClassificationTypes.Classifier:
                            ClassificationTypeObject = new ClassificationTypeClassifier();
                            break;
                        case ClassificationTypes.All:
                            ClassificationTypeObject = new ClassificationTypeAll();
                            break;
                        default:
                            // Reached only for an enum value with no case above, for example an
                            // integer from XML that matches no member.
                            throw new Exception("Unknown classification type: " + classificationType.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Field for storing current process step or detection option
        /// </summary>
        public ActivityProcessType ClassificationTypeObject { get; set; }

        /// <summary>
        /// This method is used to recursively extract all of the extraction fields across all of the patters for skipping during the 
        /// clean up method
        /// </summary>
        /// <param name="extractionFields">List of all of the extraciton fields which are dynamically added to</param>
        public void GetAllExtractionFields(List<string> extractionFields)
        {
            // Only ExtractionField conditions add a name; other condition types add nothing at
            // this node but their children are still visited.
            var classTypeField = ClassificationTypeObject as ClassificationTypeField;
            if (classTypeField != null)
            {
                extractionFields.Add(classTypeField.ExtractionFieldName);
            }

            // Walks depth first into every child and appends to the caller's list without removing
            // duplicates, so a field used by two patterns is listed twice.
            Patterns.ForEach(p => p.GetAllExtractionFields(extractionFields));
        }

        /// <summary>
        /// Save current settings to xml structure
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public XmlElement SaveToXml(XmlDocument xml)
        {
            XmlElement nmMain = xml.CreateElement("ClassificationPattern");
            XmlElement nmSubNode;

            nmSubNode = xml.CreateElement("Id");
            nmSubNode.InnerText = Id.ToString();
            nmMain.AppendChild(nmSubNode);

            nmSubNode = xml.CreateElement("MatchLogic");
            // The enum is stored as its integer value, so renumbering MatchLogic or
            // ClassificationTypes changes the meaning of saved settings.
            nmSubNode.InnerText = ((int)MatchLogic).ToString();
            nmMain.AppendChild(nmSubNode);

            nmSubNode = xml.CreateElement("ClassificationType");
            nmSubNode.InnerText = ((int)ClassificationType).ToString();
            nmMain.AppendChild(nmSubNode);

            // A null object is skipped here, but LoadFromXml calls LoadFromXml on the object
            // unconditionally and reads it from the ActivityProcessType child.
            if (ClassificationTypeObject != null)
            {
                nmMain.AppendChild(ClassificationTypeObject.SaveToXml(xml));
            }

            // The Patterns element is written even when there are no children, giving LoadFromXml
            // a stable path to search.
            var nmPatterns = xml.CreateNode(XmlNodeType.Element, "Patterns", "");
            nmMain.AppendChild(nmPatterns);

            foreach (var pt in Patterns)
            {
                // Each child writes its own full subtree, so the XML nests exactly like the
                // pattern tree.
                nmPatterns.AppendChild(pt.SaveToXml(xml));
            }

            return nmMain;
        }

        /// <summary>
        /// Load current settings from xml structure
        /// </summary>
        /// <param name="xnMain"></param>
        /// <param name="optional"></param>
        /// <returns></returns>
        public IPattern LoadFromXml(XmlNode xnMain, bool optional)
        {
            Id = SettingsLoader.LoadGuid(xnMain, "Id", optional);
            // MatchLogic is loaded first because its setter creates the Result or All object and
            // would overwrite a type loaded earlier.
            MatchLogic = (MatchLogic)SettingsLoader.LoadInteger(xnMain, "MatchLogic", optional);
            // In RESULT mode the stored ClassificationType is ignored so that the
            // ClassificationTypeResult created above is not replaced.
            if (MatchLogic != MatchLogic.RESULT)
            {
                ClassificationType = (ClassificationTypes)SettingsLoader.LoadInteger(xnMain, "ClassificationType", optional);
            }
            // Fills whichever settings object the two setters left in place, so its type matches
            // the stored MatchLogic and ClassificationType.
            ClassificationTypeObject.LoadFromXml(xnMain.SelectSingleNode("ActivityProcessType"), optional);

            foreach (XmlNode xnPattern in xnMain.SelectNodes("Patterns/ClassificationPattern"))
            {
                ClassificationPattern cp = new ClassificationPattern();
                // Children are appended to the existing list, which is not cleared first; each
                // child goes through this same method recursively.
                Patterns.Add(cp.LoadFromXml(xnPattern, optional) as ClassificationPattern);
            }

            return this;
        }

        /// <summary>
        /// Get the classification result for the given document
        /// </summary>
        /// <param name="doc">document to check classification</param>
        /// <param name="progress">progress reporter</param>
        /// <param name="ct">cancellation token</param>
        /// <param name="projectId">id of the project</param>
        /// <param name="docProcess">current process object</param>
        /// <param name="docTypesAll">list of all document types for the current project</param>
        /// <returns>Documenttype which matches the classification, otherwise null if not matched</returns>
        public List<ClassificationTypeResult> GetClassificationResult(WorkflowDocument doc, IProgress<ProgressMessage> progress, CancellationToken ct,
            Guid projectId, IDocumentProcess docProcess, List<DocumentType> docTypesAll)
        {
            // An empty list means no match; callers also read IsOptionalResult of the last entry
            // to decide whether to keep searching.
            var ret = new List<ClassificationTypeResult>();
            switch (MatchLogic)
            {
                case MatchLogic.CONDITION:
                    // The condition also returns document types for dynamic conditions
                    // (ExtractionField without validation rule, Script, Classifier); All and
                    // Locator return null.
                    var isValid = IsConditionValid(doc, progress, ct, projectId, docProcess, docTypesAll);
                    if (isValid.Item1)
                    {
                        // A CONDITION node expects at least one child; the first child alone
                        // decides between a dynamic result and walking the children.
                        var classType = Patterns[0].ClassificationTypeObject as ClassificationTypeResult;
                        // A first child that is a result with an empty DocumentTypeId means use
                        // the types found by the condition itself instead of a fixed type.
                        if (classType != null && classType.DocumentTypeId == default(Guid))
                        {

                            // Conditions that return no types (All, Locator, Origin, or a field
                            // with a validation rule) therefore add nothing here even though they
                            // matched.
                            if (isValid.Item2 != null)
                            {
                                foreach (var dt in isValid.Item2)
                                {
                                    // Each found type becomes a new result that copies only the
                                    // optional flag of the placeholder child.
                                    ret.Add(new ClassificationTypeResult() { DocumentTypeId = dt.Id, IsOptionalResult = classType.IsOptionalResult });
                                }
                            }
                        }
                        else
                        {
                            // Children are tried in order; for example with children A (optional
                            // result X), B (result Y) and C, the output is [X, Y] and C is never
                            // evaluated.
                            foreach (var cp in Patterns)
                            {
                                var result = cp.GetClassificationResult(doc, progress, ct, projectId, docProcess, docTypesAll);
                                if (result.Any())
                                {
                                    // A non-optional result ends the search at once; optional
                                    // results keep collecting from later children.
                                    if (result.Last().IsOptionalResult == false)
                                    {
                                        ret.AddRange(result);
                                        return ret;
                                    }
                                    else
                                    {
                                        ret.AddRange(result);
                                    }
                                }

                            }
                        }
                    }
                    else
                    {
                        // A failed condition skips all children, so a nested subtree is only
                        // reached when every ancestor condition holds.
                        return ret;
                    }
                    break;
                case MatchLogic.RESULT:
                    // The stored settings object itself is returned, not a copy, so callers that
                    // change it change this pattern's configuration.
                    ret.Add(ClassificationTypeObject as ClassificationTypeResult);
                    break;
                default:
                    throw new Exception("Unhandled MatchLogic : " + MatchLogic.ToString());
            }
            return ret;
        }

        /// <summary>
        /// Checks if the current pattern conditions are met
        /// </summary>
        /// <param name="doc">document to check classification</param>
        /// <param name="progress">progress reporter</param>
        /// <param name="ct">cancellation token</param>
        /// <param name="projectId">id of the project</param>
        /// <param name="docProcess">current process object</param>
        /// <param name="docTypesAll">list of all document types for the current project</param>
        /// <returns>true if current pattern conditions are met, otherwise false</returns>
        private (bool, List<DocumentType>) IsConditionValid(WorkflowDocument doc, IProgress<ProgressMessage> progress, CancellationToken ct,
            Guid projectId, IDocumentProcess docProcess, List<DocumentType> docTypesAll)
        {
            // Each case returns whether the condition holds, plus the matching document types when
            // the condition can name them.
            switch (ClassificationType)
            {
                case ClassificationTypes.All:
                    // we just auto return true since this is all pages which qualifies
                    return (true, null);
                case ClassificationTypes.Locator:
                    var locatorCheckClass = (ClassificationTypeObject as ClassificationTypeLocator);
                    // The locator runs on this one document with the catch-all pattern ".*"; any
                    // returned alternative counts as a match.
                    List<IAlternative> listLocator = locatorCheckClass.Locator.Execute(null, new List<WorkflowDocument>() { doc },
                        docProcess.ProcessId, progress, ct, false, ".*", docProcess, false);
                    return (listLocator != null && listLocator.Count > 0, null);
                case ClassificationTypes.ExtractionField:
                    var classTypeField = ClassificationTypeObject as ClassificationTypeField;

                    // The field condition needs extraction to have run earlier; missing results or
                    // a missing field throw instead of returning false.
                    if (doc.ExtractionResults != null)
                    {
                        // Field names are matched ignoring case, and the first matching result is
                        // used if several share a name.
                        var extraction = doc.ExtractionResults.Results.FirstOrDefault(p =>
                        p.ExtractionField.Name.Equals(classTypeField.ExtractionFieldName, StringComparison.InvariantCultureIgnoreCase));

                        if (extraction != null)
                        {
                            // apply formating if there is any
                            var extractionRes = extraction;

                            // if value is empty there is no point to apply formatter and validation rule
                            if (!string.IsNullOrWhiteSpace(extraction.Value))
                            {

                                // if we have a formatter, apply the formatter here so we update the
                                if (classTypeField.Formatter != null)
                                {
                                    // Any formatter failure is treated as a non-match rather than
                                    // ending classification with an error.
                                    try
                                    {
                                        // Cloning first keeps the formatter's changes out of the
                                        // document's stored extraction results.
                                        extractionRes = extraction.Clone();
                                        // must apply the formatter on a clone so the results are never stored from the formatter
                                        classTypeField.Formatter.Execute(doc, extractionRes, docProcess.ProcessId, progress, ct, SrcApplications.CLASSIFICATION);
                                    }
                                    catch (Exception)
                                    {
                                        return (false, null);
                                    }

                                }

                                // if we have a validation rule, validate it first since the data is formatted
                                // and it's essentially a standalone class classification now, return early but when 
                                // it's valid any or invalid
                                if (classTypeField.ValidationRule != null)
                                {
                                    // With a validation rule, the outcome is only whether any
                                    // value is valid; no document types are returned, so a dynamic
                                    // result child adds nothing.
                                    bool res = classTypeField.ValidationRule.Execute(doc, extractionRes, docProcess.ProcessId, progress, ct,
                                        SrcApplications.CLASSIFICATION, docProcess, null).IsValidAny;
                                    return (res, null);
                                }

                                // if there is no validation rule, iterate the alternatives for checking for a match
                                foreach (var alt in extractionRes.Alternatives)
                                {
                                    // Without a rule, each alternative value is compared to the
                                    // document type names ignoring case; the first alternative
                                    // that names a type wins.
                                    var documentType = docTypesAll.FirstOrDefault(p => p.Name.Equals(alt.Value, StringComparison.OrdinalIgnoreCase));
                                    if (documentType != null)
                                    {
                                        return (true, new List<DocumentType>() { documentType });
                                    }
                                }

                                // if we didn't return a valid condition for any of the extraction results
                                // return false
                                return (false, null);
                            }
                            // An empty or whitespace value never matches, whatever formatter or
                            // rule is configured.
                            return (false, null);
                        }
                        throw new Exception("Extractionfield " + classTypeField.ExtractionFieldName + " does not exist for this document");

                    }
                    throw new Exception("Extraction results do not exist, please perform extraction before this process step.");
                case ClassificationTypes.Origin:
                    var classTypeOrigin = ClassificationTypeObject as ClassificationTypeOrigin;
                    // A plain equality test of the document's origin against the configured
                    // origin.
                    return (doc.OriginType == classTypeOrigin.OriginType, null);
                case ClassificationTypes.IndexInParent:
                    var classTypeIndex = ClassificationTypeObject as ClassificationTypeIndex;
                    // The sibling count comes from the parent document's children, or from the
                    // process attachments when the document is top level.
                    List<int> list = ProcessPagesGenerator.GenerateProcessPages(classTypeIndex.IndexInParent,
                        doc.Parent != null ? doc.Parent.Children.Count : docProcess.Attachments.Count, classTypeIndex.Step);
                    // The generated numbers are one-based and are shifted to zero-based indexes to
                    // compare with IndexOf; for example 1 and 3 become 0 and 2.
                    for (int i = 0; i < list.Count; i++)
                    {
                        list[i] = list[i] - 1;
                    }

                    // The document matches when its own zero-based position among those siblings
                    // is in the list; a document not found there gives -1 and does not match.
                    var resNextMatchPage = list.Contains(doc.Parent != null ? doc.Parent.Children.IndexOf(doc) : docProcess.Attachments.IndexOf(doc));
                    return (resNextMatchPage, null);

                case ClassificationTypes.OriginalFileName:
                    var classTypeFileName = ClassificationTypeObject as ClassificationTypeFileName;
                    // The configured pattern is wrapped in \A and \z and run ignoring case on the
                    // file name without its directory, so it normally has to cover the whole name.
                    var fileNameMatch = Regex.
                   IsMatch(Path.GetFileName(doc.OriginalFileName), @"\A" + classTypeFileName.Pattern + @"\z", RegexOptions.IgnoreCase);
                    return (fileNameMatch, null);

                case ClassificationTypes.Script:

                    var classTypeScript = ClassificationTypeObject as ClassificationTypeScript;
                    Type t = null;
                    // In the designer the scripting solution is compiled on demand and this call
                    // blocks until the compilation task completes.
                    if (Global.ExecutingAssembly == ExecutingAssembly.Designer)
                    {
                        t = Scripting.GetCompilationAssembly(ct).Result.ExportedTypes.FirstOrDefault(p =>
                            p.Name.Equals(classTypeScript.ScriptClass, StringComparison.InvariantCultureIgnoreCase));
                    }
                    else
                    {
                        // At run time the script assembly must already be loaded and is found by
                        // the project id appearing in its full name.
                        var curScriptAssembly = AppDomain.CurrentDomain.GetAssemblies().
               FirstOrDefault(p => p.FullName.Contains(projectId.ToString()));

                        // A missing assembly throws rather than returning false, stopping
                        // classification for this document.
                        if (curScriptAssembly == null)
                        {
                            throw new Exception("Scripting assembly was not loaded");
                        }
                        t = curScriptAssembly.ExportedTypes.FirstOrDefault(p =>
                p.Name.Equals(classTypeScript.ScriptClass, StringComparison.InvariantCultureIgnoreCase));
                    }

                    // Script class names are matched ignoring case, and a missing class also
                    // throws.
                    if (t == null)
                    {
                        throw new Exception("Script classification '" + classTypeScript.ScriptClass + "' has no corresponding class in scripting solution");
                    }

                    // LogMsg reports as Info and LogInfo as User messages, both tagged with the
                    // current process id.
                    Action<string> logMsg = (s) =>
                    {
                        progress.Report(new ProgressMessage(s, docProcess.ProcessId, ProgressTypes.Info));
                    };

                    Action<string> logInfo = (s) =>
                    {
                        progress.Report(new ProgressMessage(s, docProcess.ProcessId, ProgressTypes.User));
                    };

                    // The type is created with its parameterless constructor and cast to the
                    // classification script base, so it must derive from that class.
                    CEScriptObjects.ClassificationScriptBase scriptBase = (CEScriptObjects.ClassificationScriptBase)Activator.CreateInstance(t);
                    scriptBase.LogInfo = logInfo;
                    scriptBase.LogMsg = logMsg;
                    scriptBase.CancellationToken = ct;
                    // The script gets a fresh batch wrapper initialised from the current process
                    // on every call.
                    scriptBase.Batch = new CEScriptObjects.SCProcess();
                    scriptBase.Batch.Initialize(docProcess);

                    // The script receives the document wrapper and all project document type names
                    // and returns the names it picks.
                    List<string> result = scriptBase.Classify(new CEScriptObjects.SCDocument(doc), docTypesAll.Select(p => p.Name).ToList());

                    if (result != null && result.Any())
                    {
                        var listDocTypes = new List<DocumentType>();
                        foreach (var typeName in result)
                        {
                            // Returned names are matched case-sensitively, unlike the other
                            // conditions, and an unknown name throws.
                            var docType = docTypesAll.FirstOrDefault(p => p.Name.Equals(typeName, StringComparison.Ordinal));
                            if (docType != null)
                            {
                                listDocTypes.Add(docType);
                            }
                            else
                            {
                                throw new Exception("Returned script documentType " + typeName + " does not exist");
                            }
                        }
                        return (true, listDocTypes);
                    }

                    // A null or empty list from the script means no match.
                    return (false, null);

                case ClassificationTypes.Classifier:
                    var classTypeClassifier = ClassificationTypeObject as ClassificationTypeClassifier;
                    // A locator that does not implement IClassificationLocator, including a null
                    // one, never matches.
                    var classifierLocator = classTypeClassifier.Locator as IClassificationLocator;
                    if (classifierLocator == null)
                    {
                        return (false, null);
                    }

                    IClassLocatorResult classRes;

                    // ONNX locators return their classification directly; other classifier
                    // locators are executed and their first stored result is used.
                    if (classifierLocator is OnnxClassifierLocator onnxLocator)
                    {
                        classRes = onnxLocator.ExecuteClassification(doc, docProcess.ProcessId, progress, ct, docProcess);
                    }
                    else
                    {
                        classifierLocator.Execute(null, new List<WorkflowDocument>() { doc }, docProcess.ProcessId, progress, ct, false, ".*", docProcess, false);
                        classRes = classifierLocator.Results.FirstOrDefault();
                    }

                    // No result is reported as a warning and treated as a non-match.
                    if (classRes == null)
                    {
                        progress?.Report(new ProgressMessage($"Classifier locator '{classifierLocator.Name}' returned no classification result for document '{Path.GetFileName(doc.StoredFullName)}'.", docProcess.ProcessId, ProgressTypes.Warning));
                        return (false, null);
                    }

                    // Decision results are handed entirely to BertClassificationCondition,
                    // skipping the formatter, confidence and validation steps below.
                    if (classRes is IClassifierDecisionResult decisionResult)
                    {
                        return BertClassificationCondition.Evaluate(decisionResult, classTypeClassifier, doc, docProcess, docTypesAll, progress, ct);
                    }

                    // The predicted label is later compared to document type names, after an
                    // optional formatter.
                    var resultType = classRes.Type;

                    // Selection-list results choose a document type from their decision status and
                    // skip the formatter, confidence and validation rule.
                    if (classRes is SelectionListModelLocatorResult selectionListResult)
                    {
                        // AutoMatch uses the predicted key; Review and every other status map to
                        // fixed names, so those documents only match if a document type with that
                        // exact name exists.
                        string decisionType = selectionListResult.DecisionStatus switch
                        {
                            "AutoMatch" => selectionListResult.Prediction.ProcessKey,
                            "Review" => "__SELECTIONLIST_REVIEW__",
                            _ => "__SELECTIONLIST_UNMATCHED__"
                        };

                        var docTypeMatch = docTypesAll.FirstOrDefault(type => type.Name.Equals(decisionType, StringComparison.OrdinalIgnoreCase));
                        if (docTypeMatch != null)
                        {
                            return (true, new List<DocumentType>() { docTypeMatch });
                        }
                        return (false, null);
                    }

                    if (classTypeClassifier.Formatter != null)
                    {
                        try
                        {
                            // Formatter errors make the condition fail rather than propagate.
                            resultType = classTypeClassifier.Formatter.FormatValue(resultType, null, null, ct, SrcApplications.CLASSIFICATION);
                        }
                        catch (Exception)
                        {
                            return (false, null);
                        }
                    }

                    // Compare against the configured min confidence.
                    var prior = classRes.Confidence;
                    // Confidences above 1 are read as percentages and others as fractions, so 0.87
                    // and 87 both become 87, and 1 becomes 100.
                    double confidence = prior > 1 ? prior : prior * 100;

                    if (classTypeClassifier.ValidationRule != null)
                    {
                        // The label is wrapped in an extraction result so the shared validation
                        // rule can check it like a field value.
                        var extractionRes = new CEActExtraction.Settings.ExtractionResult() { Value = resultType };
                        bool res = classTypeClassifier.ValidationRule.Execute(doc, extractionRes, docProcess.ProcessId, progress, ct,
                            SrcApplications.CLASSIFICATION, docProcess, null).IsValidAny;
                        // With a validation rule, both the rule and the confidence threshold must
                        // pass, and no document types are returned.
                        return (res && confidence >= classTypeClassifier.MinConfidence, null);
                    }

                    // The comparison is inclusive, so a confidence equal to MinConfidence passes.
                    if (confidence >= classTypeClassifier.MinConfidence)
                    {
                        // The label must equal a document type name, ignoring case; an unknown
                        // label fails even with high confidence.
                        var docType = docTypesAll.FirstOrDefault(type => type.Name.Equals(resultType, StringComparison.OrdinalIgnoreCase));
                        if (docType != null)
                        {
                            return (true, new List<DocumentType>() { docType });
                        }
                    }

                    return (false, null);

                default:
                    throw new Exception("Invalid classification type: " + ClassificationType.ToString());
            }
        }

        /// <summary>
        /// Validate current object
        /// </summary>
        /// <param name="ParentIds">list of parent ids to validate for missing dependencies</param>
        /// <returns></returns>
        public List<ValidateResult> Validate(List<Guid> ParentIds)
        {
            var listError = new List<ValidateResult>();

            // Only result nodes reference a document type, and an empty DocumentTypeId is the
            // dynamic placeholder, so it is not checked.
            var classTypeClass = ClassificationTypeObject as ClassificationTypeResult;
            if (classTypeClass != null)
            {
                if (classTypeClass.DocumentTypeId != default(Guid))
                {
                    // A null ParentIds list turns off the missing-type check.
                    if (ParentIds != null && !ParentIds.Contains(classTypeClass.DocumentTypeId))
                    {
                        listError.Add(new ValidateResult("Classification Pattern has a document ID mapped which no longer exists", ValidateResult.Weights.Configuration));
                    }
                }
            }
            // The settings object adds its own errors, and then every child is checked the same
            // way.
            listError.AddRange(ClassificationTypeObject.Validate());

            foreach (var p in Patterns)
            {
                listError.AddRange(p.Validate(ParentIds));
            }
            return listError;
        }

        /// <summary>
        /// No migration steps exist for this pattern or its children.
        /// </summary>
        public void Migrate(ConfigMigration migration)
        {

        }

        /// <summary>
        /// Passes the paste logic to this node's settings object and then to every child, in tree
        /// order.
        /// </summary>
        public void UpdateFromStored(RulePasteLogic logic)
        {
            ClassificationTypeObject.UpdateFromStored(logic);

            foreach (var cp in Patterns)
            {
                cp.UpdateFromStored(logic);
            }
        }

        /// <summary>
        /// Stores the items of this node's settings object and then of every child.
        /// </summary>
        public void StoreItems()
        {
            ClassificationTypeObject.StoreItems();

            foreach (var cp in Patterns)
            {
                cp.StoreItems();
            }
        }

        /// <summary>
        /// Undoes StoreItems for this node's settings object and then for every child.
        /// </summary>
        public void UnStoreItems()
        {
            ClassificationTypeObject.UnStoreItems();

            foreach (var cp in Patterns)
            {
                cp.UnStoreItems();
            }
        }


        /// <summary>
        /// Counts every pattern in the subtree whose script class matches ignoring case, so 0 means
        /// the script is unused.
        /// </summary>
        public int HasScript(string scriptClass)
        {
            int ret = 0;

            ClassificationTypeScript classObj = ClassificationTypeObject as ClassificationTypeScript;

            // Non-script nodes fail the cast and add nothing, but their children are still
            // counted.
            if (classObj != null && classObj.ScriptClass.Equals(scriptClass, StringComparison.OrdinalIgnoreCase))
            {
                ret++;
            }

            foreach (var p in Patterns)
            {
                ret += p.HasScript(scriptClass);
            }

            return ret;
        }

        /// <summary>
        /// Renames every matching script reference in the subtree, not just the first.
        /// </summary>
        public void ReplaceScript(string oldName, string newName)
        {
            ClassificationTypeScript classObj = ClassificationTypeObject as ClassificationTypeScript;

            // Names are matched ignoring case, so any casing of oldName is replaced by newName.
            if (classObj != null && classObj.ScriptClass.Equals(oldName, StringComparison.OrdinalIgnoreCase))
            {
                classObj.ScriptClass = newName;
            }
            foreach (var p in Patterns)
            {
                p.ReplaceScript(oldName, newName);
            }
        }

        /// <summary>
        /// Both plain locator conditions and classifier conditions hold locator ids; the search
        /// stops at the first match.
        /// </summary>
        public bool HasLocatorId(Guid id)
        {
            ClassificationTypeLocator classObj = ClassificationTypeObject as ClassificationTypeLocator;

            if (classObj != null && classObj.LocatorId == id)
            {
                return true;
            }

            ClassificationTypeClassifier classifierObj = ClassificationTypeObject as ClassificationTypeClassifier;

            if (classifierObj != null && classifierObj.LocatorId == id)
            {
                return true;
            }

            // Children are searched depth first until one reports the id.
            foreach (var p in Patterns)
            {
                if (p.HasLocatorId(id))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Formatters are referenced only by field and classifier conditions; returns true at the
        /// first node in the subtree that uses the id.
        /// </summary>
        public bool HasFormatterId(Guid id)
        {
            ClassificationTypeField classObj = ClassificationTypeObject as ClassificationTypeField;

            if (classObj != null && classObj.FormatterId == id)
            {
                return true;
            }

            ClassificationTypeClassifier classifierObj = ClassificationTypeObject as ClassificationTypeClassifier;

            if (classifierObj != null && classifierObj.FormatterId == id)
            {
                return true;
            }

            foreach (var p in Patterns)
            {
                if (p.HasFormatterId(id))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Validation rules are referenced only by field and classifier conditions; returns true at
        /// the first node that uses the id.
        /// </summary>
        public bool HasValidationRuleId(Guid id)
        {
            ClassificationTypeField classObj = ClassificationTypeObject as ClassificationTypeField;

            if (classObj != null && classObj.ValidationRuleId == id)
            {
                return true;
            }

            ClassificationTypeClassifier classifierObj = ClassificationTypeObject as ClassificationTypeClassifier;

            if (classifierObj != null && classifierObj.ValidationRuleId == id)
            {
                return true;
            }

            foreach (var p in Patterns)
            {
                if (p.HasValidationRuleId(id))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Rewrites every matching locator id in the subtree, covering both locator and classifier
        /// conditions.
        /// </summary>
        public void ReplaceLocatorId(Guid oldId, Guid newId)
        {
            ClassificationTypeLocator classObj = ClassificationTypeObject as ClassificationTypeLocator;

            if (classObj != null && classObj.LocatorId == oldId)
            {
                classObj.LocatorId = newId;
            }

            // A node holds only one settings object, so at most one of these two casts succeeds.
            ClassificationTypeClassifier classifierObj = ClassificationTypeObject as ClassificationTypeClassifier;

            if (classifierObj != null && classifierObj.LocatorId == oldId)
            {
                classifierObj.LocatorId = newId;
            }

            foreach (var p in Patterns)
            {
                p.ReplaceLocatorId(oldId, newId);
            }
        }

        /// <summary>
        /// Rewrites every matching formatter id in field and classifier conditions across the
        /// subtree.
        /// </summary>
        public void ReplaceFormatterId(Guid oldId, Guid newId)
        {
            ClassificationTypeField classObj = ClassificationTypeObject as ClassificationTypeField;

            if (classObj != null && classObj.FormatterId == oldId)
            {
                classObj.FormatterId = newId;
            }

            ClassificationTypeClassifier classifierObj = ClassificationTypeObject as ClassificationTypeClassifier;

            if (classifierObj != null && classifierObj.FormatterId == oldId)
            {
                classifierObj.FormatterId = newId;
            }

            foreach (var p in Patterns)
            {
                p.ReplaceFormatterId(oldId, newId);
            }
        }

        /// <summary>
        /// Rewrites every matching validation rule id in field and classifier conditions across the
        /// subtree.
        /// </summary>
        public void ReplaceValidationRuleId(Guid oldId, Guid newId)
        {
            ClassificationTypeField classObj = ClassificationTypeObject as ClassificationTypeField;

            if (classObj != null && classObj.ValidationRuleId == oldId)
            {
                classObj.ValidationRuleId = newId;
            }

            ClassificationTypeClassifier classifierObj = ClassificationTypeObject as ClassificationTypeClassifier;

            if (classifierObj != null && classifierObj.ValidationRuleId == oldId)
            {
                classifierObj.ValidationRuleId = newId;
            }

            foreach (var p in Patterns)
            {
                p.ReplaceValidationRuleId(oldId, newId);
            }
        }

        /// <summary>
        /// Always reports no use of the id and does not look at children.
        /// </summary>
        public bool HasDatabaseId(Guid id)
        {
            return false;
        }


        public bool HasProfileId(Guid id)
        {
            return false;
        }

        /// <summary>
        /// Changes nothing here or in any child.
        /// </summary>
        public void ReplaceDatabaseId(Guid oldId, Guid newId)
        {

        }

        public void ReplaceProfileId(Guid oldId, Guid newId)
        {

        }

    }
}
