/*
 * Turns a sub-section's elements into the Gantt tree shown for a minute: LoadItemsAsync rebuilds
 * GanttItems from the sub-section's Structure map, which lists child ids under a parent key, with
 * "Root" holding the top level. RefreshSubSection swaps in the sub-section that the next load
 * reads.
 */
using BatMobile.Site.CompteRendu.Section;
using SolbeRia.XForms.SDK.Controls.Gantt;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Site.CompteRendu.Views.Gantt
{
    public class MinuteSubSectionGanttViewModel : MinuteGanttViewModel
    {
        protected MinuteMultiSection _section;
        protected MinuteSubSectionWithElements _subSection;
        public MinuteSubSectionGanttViewModel(SiteMinute minute, MinuteMultiSection section, MinuteSubSectionWithElements subSection) : base(minute)
        {
            _section = section;
            _subSection = subSection;
        }

        protected override async Task LoadItemsAsync()
        {
            GanttItems.Clear();

            Tree<GanttItemViewModel> _items = new Tree<GanttItemViewModel>();
            // Ids listed under "Root" become top-level nodes in their listed order; an id with no
            // matching element still goes to BuildNodeAsync, with a null model.
            if (_subSection.Structure.TryGetValue("Root", out List<string> rootNodes))
            {
                foreach (string rootNodeId in rootNodes)
                {
                    var model = _subSection.Elements.FirstOrDefault(elem => elem.Id == rootNodeId);
                    var node = await BuildNodeAsync(model, _section, _subSection, null, null);
                    if (node != null)
                        _items.Add(node);
                }
            }

            var structureIds = _subSection.Structure.SelectMany(kvp => kvp.Value).ToList();

            foreach (var element in _subSection.Elements)
            {
                // When no key lists the id, FirstOrDefault returns a default pair whose Key is
                // null. Such elements, and those whose parent key is neither "Root" nor an element
                // id, are added at top level so they still appear.
                var parentKey = _subSection.Structure.FirstOrDefault(kvp => kvp.Value.Contains(element.Id)).Key;
                if (parentKey == null || (parentKey != "Root" && !_subSection.Elements.Any(elem => elem.Id == parentKey)))
                {
                    var node = await BuildNodeAsync(element, _section, _subSection, null, null);
                    if (node != null)
                        _items.Add(node);
                }
            }
            GanttItems.AddRange(_items.Cast<INode<GanttItemViewModel>>());
        }

        public void RefreshSubSection(MinuteSubSectionWithElements newSubSection)
        {
            // Only the reference changes; the shown items stay as they are until LoadItemsAsync
            // runs again.
            _subSection = newSubSection;
        }
    }
}
