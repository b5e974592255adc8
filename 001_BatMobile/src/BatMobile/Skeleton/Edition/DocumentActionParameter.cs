/*
 * Carries a list of document actions back through reverse navigation.
 */
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Navigation;
using System.Collections.Generic;
using System.Linq;

namespace BatMobile.Skeleton.Edition
{
    public class DocumentActionParameter<T> : ReverseNavigationParameterBase where T : DocumentBase
    {
        public List<DocumentActionItem<T>> DocumentActions { get; set; }

        public DocumentActionParameter(IEnumerable<DocumentActionItem<T>> documentActions)
        {
            // A null sequence becomes an empty list. Any other sequence is copied into a new list,
            // so later changes to the source do not show here.
            DocumentActions = documentActions?.ToList() ?? new List<DocumentActionItem<T>>();
        }
    }
}
