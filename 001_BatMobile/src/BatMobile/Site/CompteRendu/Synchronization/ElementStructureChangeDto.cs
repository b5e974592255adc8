/*
 * Plain serializable record of one structural change: the affected element's Id, its ParentId, an
 * Index value and the ElementStructureActions value to apply, set together by the four-argument
 * constructor.
 */
namespace BatMobile.Site.CompteRendu.Synchronization
{
    using System;

    [Serializable]
    public class ElementStructureChangeDto
    {
        public string Id { get; set; }
        public string ParentId { get; set; }
        public int Index { get; set; }
        public ElementStructureActions Action { get; set; }

        public ElementStructureChangeDto()
        {
        }

        public ElementStructureChangeDto(string id, string parentId, int index, ElementStructureActions action)
        {
            Id = id;
            Index = index;
            ParentId = parentId;
            Action = action;
        }
    }
}
