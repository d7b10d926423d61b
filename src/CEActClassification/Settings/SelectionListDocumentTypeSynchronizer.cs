/*
 * Mirrors a selection-list catalog's process hierarchy as document types under one root per
 * catalog, then binds the root's fields to a locator. The two public overloads differ only in the
 * search type they pass to SynchronizeCore. SynchronizeCore filters processes, reuses existing
 * nodes by name, detaches every managed node from the old tree, reattaches it under its parent,
 * and reports the counts in a SelectionListDocumentTypeSyncResult.
 */
using CEActExtraction.Settings.ExtractionTypes.SelectionList;
using CEActExtraction.Settings.ExtractionTypes;
using CEActExtraction.Settings;
using CEActValidation.Settings;
using CECommon.Interfaces;
using CECommon.Structures;

namespace CEActClassification.Settings;

public static class SelectionListDocumentTypeSynchronizer
{
    /// <summary>
    /// Joined to the catalog id to name the root, which is matched case-insensitively so a later
    /// run finds the same root.
    /// </summary>
    public const string RootPrefix = "__SELECTIONLIST_ROOT__.";

    public static SelectionListDocumentTypeSyncResult Synchronize(
        ClassificationSettings settings,
        SelectionListLocator locator,
        SelectionListCatalog catalog) =>
        SynchronizeCore(settings, locator, catalog, SearchTypes.SelectionList);

    public static SelectionListDocumentTypeSyncResult Synchronize(
        ClassificationSettings settings,
        SelectionListModelLocator locator,
        SelectionListCatalog catalog) =>
        SynchronizeCore(settings, locator, catalog, SearchTypes.SelectionListModel);

    private static SelectionListDocumentTypeSyncResult SynchronizeCore(
        ClassificationSettings settings,
        IClassificationLocator locator,
        SelectionListCatalog catalog,
        SearchTypes searchType)
    {
        ArgumentNullException.ThrowIfNull(settings);
        ArgumentNullException.ThrowIfNull(locator);
        ArgumentNullException.ThrowIfNull(catalog);

        var rootName = RootPrefix + catalog.CatalogId;
        var root = settings.DocumentTypes.FirstOrDefault(type => string.Equals(type.Name, rootName, StringComparison.OrdinalIgnoreCase));
        var rootCreated = root is null;
        if (root is null)
        {
            root = new DocumentType(rootName)
            {
                DisplayName = catalog.Customer + " — " + catalog.CatalogId
            };
            settings.DocumentTypes.Add(root);
        }

        // Indexes every descendant of the root by case-insensitive name, so reruns reuse nodes
        // instead of duplicating them; when a name repeats, the first node in depth-first
        // pre-order wins.
        var existingByName = Flatten(root.DocumentTypes)
            .GroupBy(type => type.Name, StringComparer.OrdinalIgnoreCase)
            .ToDictionary(group => group.Key, group => group.First(), StringComparer.OrdinalIgnoreCase);
        var processes = ApplicableProcesses(catalog);
        // These are the names the synchronizer manages: the applicable process keys plus the two
        // fixed review and unmatched nodes.
        var activeKeys = processes.Select(process => process.ProcessKey)
            .Append("__SELECTIONLIST_REVIEW__")
            .Append("__SELECTIONLIST_UNMATCHED__")
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
        // Every other descendant stays under its current parent and is only reported, sorted
        // ordinally and listed once per occurrence.
        var retained = Flatten(root.DocumentTypes)
            .Where(type => !activeKeys.Contains(type.Name))
            .Select(type => type.Name)
            .OrderBy(name => name, StringComparer.Ordinal)
            .ToList();

        var nodes = new Dictionary<string, DocumentType>(StringComparer.OrdinalIgnoreCase);
        var created = 0;
        var updated = 0;
        // Processes are visited by path depth, then ordinal key, and the second loop uses the same
        // order, so siblings end up sorted by key.
        foreach (var process in processes.OrderBy(ProcessDepth).ThenBy(process => process.ProcessKey, StringComparer.Ordinal))
        {
            var node = existingByName.TryGetValue(process.ProcessKey, out var existing) ? existing : new DocumentType(process.ProcessKey);
            node.Name = process.ProcessKey;
            // For example, Code "A1" with title "Intake" gives "A1 Intake", while a blank Code
            // gives just "Intake".
            node.DisplayName = string.IsNullOrWhiteSpace(process.Code) ? process.Official.Title : process.Code + " " + process.Official.Title;
            nodes[process.ProcessKey] = node;
            if (existing is null) created++;
            else updated++;
        }

        var review = Ensure("__SELECTIONLIST_REVIEW__", "Selection list — review required");
        var unmatched = Ensure("__SELECTIONLIST_UNMATCHED__", "Selection list — unmatched");
        // Managed nodes are detached wherever they sit, under the root or inside reused nodes, so
        // each one is attached exactly once below; unmanaged children of a reused node move with
        // it.
        RemoveRecursively(root.DocumentTypes, activeKeys);
        foreach (var retainedRoot in nodes.Values.Append(review).Append(unmatched))
            RemoveRecursively(retainedRoot.DocumentTypes, activeKeys);
        foreach (var process in processes.OrderBy(ProcessDepth).ThenBy(process => process.ProcessKey, StringComparer.Ordinal))
        {
            // ApplicableProcesses adds every ancestor present in the catalog, so such a parent key
            // resolves in nodes; a blank parent key attaches to the root.
            var parent = string.IsNullOrWhiteSpace(process.ParentProcessKey) ? root : nodes[process.ParentProcessKey];
            parent.DocumentTypes.Add(nodes[process.ProcessKey]);
        }

        root.DocumentTypes.Add(review);
        root.DocumentTypes.Add(unmatched);
        SynchronizeFields(root, locator, searchType);
        root.Validate();

        DocumentType Ensure(string name, string displayName)
        {
            var node = existingByName.TryGetValue(name, out var existing) ? existing : new DocumentType(name);
            node.DisplayName = displayName;
            if (existing is null) created++; else updated++;
            return node;
        }

        return new SelectionListDocumentTypeSyncResult
        {
            RootDocumentTypeId = root.Id,
            RootCreated = rootCreated,
            CreatedProcessCount = created,
            UpdatedProcessCount = updated,
            RetainedDocumentTypeNames = retained
        };
    }

    /// <summary>
    /// Adds a root field for each locator field that has no case-insensitive name match, copying
    /// its Id and Name. Every matched or new field is then pointed at the locator with the given
    /// search type and string type. Root fields the locator lacks are left unchanged.
    /// </summary>
    private static void SynchronizeFields(DocumentType root, IClassificationLocator locator, SearchTypes searchType)
    {
        foreach (var locatorField in locator.Fields)
        {
            var field = root.DocumentTypeFields.FirstOrDefault(field => string.Equals(field.Name, locatorField.Name, StringComparison.OrdinalIgnoreCase));
            if (field is null)
            {
                field = new DocumentTypeField(new ExtractionField(), new ValidationField())
                {
                    Id = locatorField.Id,
                    Name = locatorField.Name
                };
                root.DocumentTypeFields.Add(field);
            }

            field.ExtractionField.SetSearchType(searchType);
            field.ExtractionField.LocatorId = locator.Id;
            field.ExtractionField.LocatorField = locatorField;
            field.ExtractionField.FieldType = FieldTypes.String;
        }
    }

    /// <summary>
    /// Lazy depth-first pre-order walk that yields each node before its descendants.
    /// </summary>
    private static IEnumerable<DocumentType> Flatten(IEnumerable<DocumentType> values)
    {
        foreach (var value in values)
        {
            yield return value;
            foreach (var child in Flatten(value.DocumentTypes)) yield return child;
        }
    }

    /// <summary>
    /// A null Path counts as depth zero, so such processes sort with the top level.
    /// </summary>
    private static int ProcessDepth(SelectionListProcess process) => process.Path?.Count ?? 0;

    /// <summary>
    /// With no active actors, every process applies. Otherwise a process applies when none of its
    /// excluded actors is active and it either names no actors or names at least one active actor.
    /// For example, with active {A}, actors [] and [A] apply but [B] does not.
    /// </summary>
    private static List<SelectionListProcess> ApplicableProcesses(SelectionListCatalog catalog)
    {
        if (catalog.ActiveActorIds.Count == 0)
        {
            return catalog.Processes.ToList();
        }

        var activeActors = catalog.ActiveActorIds.ToHashSet(StringComparer.OrdinalIgnoreCase);
        var included = catalog.Processes.Where(process =>
            process.Applicability.ExcludedActorIds.All(actorId => !activeActors.Contains(actorId))
            && process.ActorIds.Concat(process.Applicability.IncludedActorIds).Distinct(StringComparer.OrdinalIgnoreCase).ToList() is var actors
            && (actors.Count == 0 || actors.Any(activeActors.Contains)))
            .Select(process => process.ProcessKey)
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
        var byKey = catalog.Processes.ToDictionary(process => process.ProcessKey, StringComparer.OrdinalIgnoreCase);
        // Walks up from each included process and adds the ancestors found in the catalog;
        // iterating a snapshot lets the set grow inside the loop.
        foreach (var includedKey in included.ToArray())
        {
            var parentKey = byKey[includedKey].ParentProcessKey;
            while (!string.IsNullOrWhiteSpace(parentKey) && byKey.TryGetValue(parentKey, out var parent))
            {
                included.Add(parentKey);
                parentKey = parent.ParentProcessKey;
            }
        }

        return catalog.Processes.Where(process => included.Contains(process.ProcessKey)).ToList();
    }

    private static void RemoveRecursively(List<DocumentType> values, HashSet<string> activeKeys)
    {
        // Runs backwards so RemoveAt does not shift entries not yet visited; a removed node's
        // subtree is not searched.
        for (var index = values.Count - 1; index >= 0; index--)
        {
            if (activeKeys.Contains(values[index].Name))
            {
                values.RemoveAt(index);
                continue;
            }
            RemoveRecursively(values[index].DocumentTypes, activeKeys);
        }
    }
}

/// <summary>
/// Outcome of one run; the created and updated counts also include the review and unmatched nodes
/// counted by Ensure.
/// </summary>
public sealed class SelectionListDocumentTypeSyncResult
{
    public Guid RootDocumentTypeId { get; init; }
    public bool RootCreated { get; init; }
    public int CreatedProcessCount { get; init; }
    public int UpdatedProcessCount { get; init; }
    public IReadOnlyList<string> RetainedDocumentTypeNames { get; init; } = [];
}
