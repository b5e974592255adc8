/*
 * Builds the nested group and form tree of the audit composition page from a flat list of form
 * templates. GetTemplateTreeAsync follows FormGroupId links through LazySerialization to get each
 * template's chain of groups, root first. GetCompositionItemsFromTemplatesAsync then uses
 * SearchForLatestGroup to walk the view-model tree built so far along that chain, adds any groups
 * not yet present, and attaches the form to the deepest one. Templates without a chain become root
 * forms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.FormTemplates.Audit;
using BatMobile.Site.Audit.FormTemplates.Selection;
using BatMobile.Skeleton.Save;

namespace BatMobile.Site.Audit.FormTemplates.Composition
{
    public static class AuditCompositionServices
    {
        /// <summary>
        /// Loads each parent through its FormGroupId and inserts it at index 0, so the list ends
        /// ordered root first. Recursion stops at a null or empty id, or when no group is loaded.
        /// </summary>
        private static async Task<List<AuditFormTemplateGroup>> GetGroup(List<AuditFormTemplateGroup> previousList,
            AuditFormTemplateGroup parentGroup)
        {
            if (parentGroup is AuditFormTemplateGroup &&
                parentGroup.FormGroupId is string &&
                !string.IsNullOrEmpty(parentGroup.FormGroupId))
            {
                var group = await LazySerialization.GetAsync<AuditFormTemplateGroup>(parentGroup.FormGroupId);
                if (group is AuditFormTemplateGroup)
                {
                    previousList.Insert(0, group);
                    return await GetGroup(previousList, group);
                }
            }

            return previousList;
        }

        /// <summary>
        /// Descends into any child whose Id matches an entry still in the path, and removes that
        /// entry. When no child matches, the rest of the path is appended as a chain of new groups.
        /// Example: at level 1 on A with path [B, C], where A already holds B, it recurses at level
        /// 2 with [C]. B has no child C, so C is created under B and (C, 3) is returned.
        /// </summary>
        private static (AuditFormTemplateGroupItemViewModel, int) SearchForLatestGroup(int currentLevel,
            AuditFormTemplateGroupItemViewModel groups, List<AuditFormTemplateGroup> templateTreeSearched)
        {
            foreach (var group in groups.Groups)
            {
                foreach (var searchedGroup in templateTreeSearched)
                {
                    if (group.Id.Equals(searchedGroup.Id))
                    {
                        templateTreeSearched.Remove(searchedGroup);
                        return SearchForLatestGroup(currentLevel = currentLevel += 1, group, templateTreeSearched);
                    }
                }
            }


            // We are at the deepest point we can in the tree
            // We have to now add the rest of the tree hierarchy we encountered while exploring formTemplates.

            var currentGroup = groups;
            for (int i = 0; i < templateTreeSearched.Count; i++)
            {
                var newGroup = new AuditFormTemplateGroupItemViewModel(templateTreeSearched[i]);
                currentGroup.Groups.Add(newGroup);
                currentGroup = newGroup;
            }

            return (currentGroup, currentLevel + templateTreeSearched.Count);
        }

        /// <summary>
        /// Returns null when FormGroupId is not a string or no group is loaded for it.
        /// </summary>
        public static async Task<List<AuditFormTemplateGroup>> GetTemplateTreeAsync(AuditFormTemplate template)
        {
            var group = await LazySerialization.GetAsync<AuditFormTemplateGroup>(template.FormGroupId);
            if (template.FormGroupId is string && group is AuditFormTemplateGroup)
            {
                return await GetGroup(new List<AuditFormTemplateGroup>()
                {
                    group
                }, group);
            }

            return null;
        }

        /// <summary>
        /// Returns the root groups, the forms with no group, all forms in input order, and the
        /// deepest level reached, where a root group counts as level 1.
        /// </summary>
        public static async Task<(List<AuditFormTemplateGroupItemViewModel>, List<AuditFormTemplateFormItemViewModel>,
            List<AuditFormTemplateFormItemViewModel>, int)> GetCompositionItemsFromTemplatesAsync(
                IEnumerable<AuditFormTemplate> templates)
        {
            int deepestLevel = 0;

            List<AuditFormTemplateGroupItemViewModel> rootGroups = new List<AuditFormTemplateGroupItemViewModel>();
            List<AuditFormTemplateFormItemViewModel> rootForms = new List<AuditFormTemplateFormItemViewModel>();
            List<AuditFormTemplateFormItemViewModel> allForms = new List<AuditFormTemplateFormItemViewModel>();
            AuditFormTemplateGroupItemViewModel? parentGroup = null;


            foreach (var template in templates)
            {
                var templateTree = await GetTemplateTreeAsync(template);

                // We classify Forms
                if (templateTree is List<AuditFormTemplateGroup>)
                {
                    AuditFormTemplateFormItemViewModel? form = new AuditFormTemplateFormItemViewModel(template);
                    // A root view model is created only for a root Id not seen yet. Later
                    // templates that share that root reuse it in the loop below.
                    if (parentGroup == null &&
                        !rootGroups.Any(group => group.Id.Equals(templateTree.First().Id)))

                    {
                        parentGroup = new AuditFormTemplateGroupItemViewModel(templateTree.First());
                        rootGroups.Add(parentGroup);
                    }


                    for (int i = 0; i < rootGroups.Count; i++)
                    {
                        if (rootGroups[i].Id.Equals(templateTree.First().Id))
                        {
                            // Passes a copy of the chain without its root. SearchForLatestGroup
                            // consumes the copy, so templateTree stays intact.
                            var result = SearchForLatestGroup(1, rootGroups[i], templateTree.Skip(1).ToList());

                            var newGroup = result.Item1;
                            deepestLevel = Math.Max(deepestLevel, result.Item2);
                            parentGroup = newGroup;

                            parentGroup.Forms.Add(form);
                            allForms.Add(form);
                            break;
                        }
                    }


                    // Reset so the next template looks up its root afresh.
                    parentGroup = null;
                }
                else
                {
                    AuditFormTemplateFormItemViewModel form = new AuditFormTemplateFormItemViewModel(template);
                    rootForms.Add(form);
                    allForms.Add(form);
                }
            }

            return (rootGroups, rootForms, allForms, deepestLevel);
        }
    }
}
