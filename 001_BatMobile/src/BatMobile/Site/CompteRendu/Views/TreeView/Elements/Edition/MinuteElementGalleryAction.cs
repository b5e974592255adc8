/*
 * Immutable record pairing a gallery action with the note element and picture it applies to; all
 * three are fixed by the constructor and exposed read-only.
 */
using System;
using BatMobile.SDK.Controls.PhotoGallery;
using BatMobile.Site.CompteRendu.Elements;
using BatMobile.Site.CompteRendu.Models.Elements;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition
{
    public class MinuteElementGalleryAction
    {
        public GalleryPossibleAction Action { get; }
        public MinuteElementNote Element { get; }
        public MinuteElementPicture Picture { get; }

        /// <summary>
        /// Arguments are stored exactly as given, with no null checks.
        /// </summary>
        public MinuteElementGalleryAction(MinuteElementNote element, MinuteElementPicture picture, GalleryPossibleAction action)
        {
            Element = element;
            Picture = picture;
            Action = action;
        }
    }
}
