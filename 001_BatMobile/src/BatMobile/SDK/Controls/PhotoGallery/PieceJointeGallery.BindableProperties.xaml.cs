/*
 * Declares the bindable properties through which a photo gallery view receives its items,
 * commands, display options and popup service from bindings, along with constants and a private
 * mode enum for the rest of the partial class. Most properties flow one way, from the binding
 * source into the control. ItemSelected is two-way, so a selection made in the view reaches the
 * source, and IsAnnotating is OneWayToSource, so the control reports its annotation state outward.
 * Items, IsGalleryEnabled, IsAnnotating and IsPlanCropEnabled register callbacks that run whenever
 * their value changes.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;

using BatMobile.SDK.Controls.PhotoGallery.Annotation;
using BatMobile.Utils;

using Plugin.Media.Abstractions;

using SolbeRia.XForms.SDK.Services;
using SolbeRia.XForms.SDK.Utils;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#endregion

namespace BatMobile.SDK.Controls.PhotoGallery
{
    public partial class PieceJointeGallery : ContentView
    {
        /// <summary>
        /// Serves as the default of MaxPJCountProperty, so a gallery with no bound limit reads -1.
        /// </summary>
        private static readonly int DEFAULT_MAX_PJ = -1;

        public static readonly BindableProperty OpenItemCommandProperty =
                BindableProperty.Create( "OpenItemCommand", typeof( MutexAsyncCommand ), typeof( PieceJointeGallery ), null, BindingMode.OneWay );

        public static readonly BindableProperty SelectedItemCommandProperty =
                BindableProperty.Create( "SelectedItemCommand", typeof( MutexAsyncCommand ), typeof( PieceJointeGallery ), null, BindingMode.OneWay );

        /// <summary>
        /// Unlike the open and select commands, the delete command is generic and takes the
        /// IGalleryPhoto to act on.
        /// </summary>
        public static readonly BindableProperty DeleteItemCommandProperty =
                BindableProperty.Create( "DeleteItemCommand", typeof( MutexAsyncCommand<IGalleryPhoto> ), typeof( PieceJointeGallery ), null, BindingMode.OneWay );

        /// <summary>
        /// OnItemsChanged fires when a different collection instance is assigned, not when items
        /// are added to or removed from the current collection.
        /// </summary>
        public static readonly BindableProperty ItemsProperty =
                BindableProperty.Create( "Items", typeof( ObservableCollection<IGalleryPhoto> ), typeof( PieceJointeGallery ), null, BindingMode.OneWay, null, OnItemsChanged );

        /// <summary>
        /// TwoWay, so a selection made inside the gallery is written back to the bound source.
        /// </summary>
        public static readonly BindableProperty ItemSelectedProperty =
                BindableProperty.Create( "ItemSelected", typeof( IGalleryPhoto ), typeof( PieceJointeGallery ), null, BindingMode.TwoWay );

        /// <summary>
        /// Defaults to true, and IsGalleryEnabledChanged runs on each change.
        /// </summary>
        public static readonly BindableProperty IsGalleryEnabledProperty =
                BindableProperty.Create( "IsGalleryEnabled", typeof( bool ), typeof( PieceJointeGallery ), true, BindingMode.OneWay, null, IsGalleryEnabledChanged );

        public static readonly BindableProperty MaxPJCountProperty =
                BindableProperty.Create( "MaxPJCount", typeof( int ), typeof( PieceJointeGallery ), DEFAULT_MAX_PJ, BindingMode.OneWay );

        /// <summary>
        /// Both the annotate and add commands receive an UpdateEnclosuresInfos, which carries the
        /// action, the photo and the media stream.
        /// </summary>
        public static readonly BindableProperty AnnotateItemCommandProperty =
                BindableProperty.Create( "AnnotateItemCommand", typeof( MutexAsyncCommand<UpdateEnclosuresInfos> ), typeof( PieceJointeGallery ), null, BindingMode.OneWay );

        public static readonly BindableProperty AddItemCommandProperty =
                BindableProperty.Create( "AddItemCommand", typeof( MutexAsyncCommand<UpdateEnclosuresInfos> ), typeof( PieceJointeGallery ), null, BindingMode.OneWay );

        /// <summary>
        /// Permet de ne pas IOC le service d'affichage et de le passer en property.
        /// </summary>
        public static readonly BindableProperty PopupMessageServiceProperty =
                BindableProperty.Create( "PopupMessageService", typeof( IDisplayPopupService ), typeof( PieceJointeGallery ), null, BindingMode.OneWay );

        /// <summary>
        /// OneWayToSource with a default of false: the control sets the value and the binding
        /// source receives it.
        /// </summary>
        public static readonly BindableProperty IsAnnotatingProperty =
                BindableProperty.Create( nameof( IsAnnotating ), typeof( bool ), typeof( PieceJointeGallery ), false, BindingMode.OneWayToSource, null, OnIsAnnotingChanged );

        /// <summary>
        /// A source-supplied async function that returns a Uri string and a Point; it is null until
        /// bound.
        /// </summary>
        public static readonly BindableProperty GetPlanCropInfosActionProperty =
            BindableProperty.Create( nameof( GetPlanCropInfosAction ), typeof( Func<Task<(string Uri, Point Point)>> ), typeof( PieceJointeGallery ), null, BindingMode.OneWay );

        /// <summary>
        /// Defaults to true, and OnIsPlanCropEnabledChanged runs on each change.
        /// </summary>
        public static readonly BindableProperty IsPlanCropEnabledProperty =
            BindableProperty.Create( nameof( IsPlanCropEnabled ), typeof( bool ), typeof( PieceJointeGallery ), true, BindingMode.OneWay, null, OnIsPlanCropEnabledChanged );

        public static readonly BindableProperty ImageLoaderColorProperty =
            BindableProperty.Create( nameof( ImageLoaderColor ), typeof( Color ), typeof( PieceJointeGallery ), Color.LightGray, BindingMode.OneWay );

        /// <summary>
        /// Defaults to Grid when no mode is bound.
        /// </summary>
        public static readonly BindableProperty GalleryModeProperty =
            BindableProperty.Create( nameof( GalleryMode ), typeof( GalleryMode ), typeof( PieceJointeGallery ), GalleryMode.Grid, BindingMode.OneWay );

        /// <summary>
        /// Defaults to 180 when no height is bound.
        /// </summary>
        public static readonly BindableProperty HorizontalScrollHeightProperty =
            BindableProperty.Create( nameof( HorizontalScrollHeight ), typeof( double ), typeof( PieceJointeGallery ), 180d, BindingMode.OneWay );

        /// <summary>
        /// Taille du plus grand côté de l'image dans l'annotation état blanc initial
        /// </summary>
        private static readonly int DEFAULT_WHITE_ANNOT_SIZE = 1000;

        /// <summary>
        /// Private, so bindings cannot see it; None is the value any uninitialized PhotoMode field
        /// starts with.
        /// </summary>
        private enum PhotoMode
        {
            None,
            Annotate,
            Take,
            Pick
        }
    }
}
