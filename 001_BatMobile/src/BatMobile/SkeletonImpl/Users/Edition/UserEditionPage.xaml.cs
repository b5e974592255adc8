/*
 * Builds one shared set of Xamarin.Forms Binding objects for the user edition page, each with a
 * path taken by nameof from a UserEditionViewModel property, so renaming a view model property
 * also changes the path instead of leaving a stale string. Being static, these instances are
 * shared by every page instance. Each path resolves against the BindingContext of whatever element
 * it is applied to. The fields are internal, so other code in this assembly can apply them.
 */
using BatMobile.Skeleton.Framework;
using BatMobile.SDK.Utils.Tracking;
using Xamarin.Forms;

namespace BatMobile.SkeletonImpl.Users.Edition
{
    public partial class UserEditionPage : PageSkeleton, ITrackablePage
    {
        // Photo gallery
        internal static readonly Binding HasPictureBinding = new Binding(nameof(UserEditionViewModel.HasPicture));
        internal static readonly Binding PhotosBinding = new Binding(nameof(UserEditionViewModel.Photos));
        internal static readonly Binding CurrentItemGalleryBinding = new Binding(nameof(UserEditionViewModel.CurrentItemGallery));
        /// <summary>
        /// Uses the same CanEdit path as FieldsCanEditBinding below, so gallery editing and field
        /// editing follow one flag and cannot differ without a new view model property.
        /// </summary>
        internal static readonly Binding GalleryCanEditBinding = new Binding(nameof(UserEditionViewModel.CanEdit));
        internal static readonly Binding IsAnnotatingBinding = new Binding(nameof(UserEditionViewModel.IsAnnotating));
        /// <summary>
        /// No mode or converter is set on any of these bindings, so each takes the default binding
        /// mode of the property it is applied to.
        /// </summary>
        internal static readonly Binding AddPhotoCommandBinding = new Binding(nameof(UserEditionViewModel.AddPhotoCommand));
        internal static readonly Binding AnnotatePhotoCommandBinding = new Binding(nameof(UserEditionViewModel.AnnotatePhotoCommand));
        internal static readonly Binding DeletePhotoCommandBinding = new Binding(nameof(UserEditionViewModel.DeletePhotoCommand));
        internal static readonly Binding OpenFullScreenCommandBinding = new Binding(nameof(UserEditionViewModel.OpenFullScreenCommand));

        // Header
        internal static readonly Binding FullNameBinding = new Binding(nameof(UserEditionViewModel.FullName));
        internal static readonly Binding LoginBinding = new Binding(nameof(UserEditionViewModel.Login));
        internal static readonly Binding TypeBinding = new Binding(nameof(UserEditionViewModel.Type));

        // Fields
        internal static readonly Binding FirstNameBinding = new Binding(nameof(UserEditionViewModel.FirstName));
        /// <summary>
        /// Each field value binding is followed by the validity flag the view model exposes for it;
        /// the email pair uses IsValidEmail.
        /// </summary>
        internal static readonly Binding IsFirstNameValidBinding = new Binding(nameof(UserEditionViewModel.IsFirstNameValid));
        internal static readonly Binding LastNameBinding = new Binding(nameof(UserEditionViewModel.LastName));
        internal static readonly Binding IsLastNameValidBinding = new Binding(nameof(UserEditionViewModel.IsLastNameValid));
        internal static readonly Binding MailBinding = new Binding(nameof(UserEditionViewModel.Mail));
        internal static readonly Binding IsValidEmailBinding = new Binding(nameof(UserEditionViewModel.IsValidEmail));
        internal static readonly Binding FieldsCanEditBinding = new Binding(nameof(UserEditionViewModel.CanEdit));
        internal static readonly Binding ReloadCommandBinding = new Binding(nameof(UserEditionViewModel.ReloadCommand));
    }
}
