#region Using Directives

using System;

#endregion

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation
{
    /// <summary>
    /// Un EventArgs pour le résultat de l'annotation
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    public class AnnotationEventArgs : EventArgs
    {
        public UpdateEnclosuresInfos Result
        {
            get;
            set;
        }

        /// <summary>
        /// The result is stored as given and is not disposed by these args.
        /// </summary>
        public AnnotationEventArgs( UpdateEnclosuresInfos result )
        {
            Result = result;
        }
    }
}
