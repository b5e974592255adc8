/*
 * Keeps a fixed, ordered copy of documents and tells which document comes before or after a given
 * one, for stepping through them one at a time. Every lookup finds the document by IndexOf, so the
 * first equal entry decides the position.
 */
using System.Collections.Generic;
using System.Linq;
using BatMobile.Skeleton.Model;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Skeleton.Edition
{
    public class DocumentEditionSequenceManager
    {
        public List<DocumentBase> Documents { get; }

        public DocumentEditionSequenceManager(IEnumerable<DocumentBase> docs)
        {
            // The list is copied, so later changes to the source do not alter the sequence. A null
            // source throws.
            Documents = new List<DocumentBase>(docs);
        }

        public bool HasPreviousDocument(DocumentBase document)
        {
            var index = Documents.IndexOf(document);
            // Because the index must be above 0, a document that is not in the list (index -1)
            // never has a previous one.
            return Documents.IndexInRange(index) && index > 0;
        }

        public bool HasNextDocument(DocumentBase document)
        {
            var index = Documents.IndexOf(document);
            // Example: with three documents, index 2 is the last one, since 2 < 2 is false.
            return Documents.IndexInRange(index) && index < Documents.Count - 1;
        }

        public DocumentBase GetNextDocument(DocumentBase document)
        {
            if (HasNextDocument(document))
            {
                return Documents.ElementAt(Documents.IndexOf(document) + 1);
            }

            // Null means there is no next document.
            return null;
        }

        public DocumentBase GetPreviousDocument(DocumentBase document)
        {
            if (HasPreviousDocument(document))
            {
                return Documents.ElementAt(Documents.IndexOf(document) - 1);
            }

            return null;
        }
    }
}
