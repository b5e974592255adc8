/*
 * Records one action taken on a document, together with the id of the container the document
 * belongs to.
 */
using BatMobile.Skeleton.Model;
using System;

namespace BatMobile.Skeleton.Edition
{
    public class DocumentActionItem<T> where T : DocumentBase
    {
        public string Id { get; }
        public WeakReference<T> DocumentReference { get; }
        public string ContainerId { get; }
        public DocumentAction Action { get; }

        public DocumentActionItem(T document, string containerId, DocumentAction action)
        {
            // The id is copied here because the weak reference does not keep the document alive. A
            // null document throws at this line.
            Id = document.Id;
            DocumentReference = new WeakReference<T>(document);
            ContainerId = containerId;
            Action = action;
        }
    }
}
