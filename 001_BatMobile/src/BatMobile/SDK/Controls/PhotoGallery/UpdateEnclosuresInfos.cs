#region Using Directives

using Plugin.Media.Abstractions;

#endregion

namespace BatMobile.SDK.Controls.PhotoGallery
{

    /// <summary>
    /// Une PJ qui est prise ou choisie a vocation à être transporté sur
    /// le WS. Il faut donc à la fois l'item qui identifie la PJ d'une part
    /// et les medias datas d'autre part. C'est le rôle de cette classe.
    /// </summary>
    public class UpdateEnclosuresInfos : System.IDisposable
    {
        public GalleryPossibleAction Action
        {
            get;
            set;
        }

        public IGalleryPhoto Pjvm
        {
            get;
            set;
        }

        /// <summary>
        /// Owned by this object: Dispose closes it, so a stream still needed elsewhere must not be
        /// assigned here.
        /// </summary>
        public virtual System.IO.Stream FinalSource
        {
            get;
            set;
        }

        /// <summary>
        /// FinalSource stays null until assigned after construction.
        /// </summary>
        public UpdateEnclosuresInfos( GalleryPossibleAction action, IGalleryPhoto pjvm )
        {
            Action = action;
            Pjvm = pjvm;
        }

        /// <summary>
        /// Dispose source and dispose the object
        /// </summary>
        public void Dispose()
        {
            FinalSource?.Dispose();
        }
    }
}
