/*
 * Code-behind for a XAML-compiled field template that exposes whether the session's current user
 * is not a subcontractor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.RDV
{
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class AppointmentsFieldTemplate : FieldTemplateBase
    {

        /// <summary>
        /// Recomputed on every read from the session's current user, with no change notification.
        /// </summary>
        public bool IsNotSubcontractor=> !Skeleton.Users.UserExtensions.IsSubcontractor(Skeleton.ApplicationServices.Session.CurrentUser);
        public AppointmentsFieldTemplate()
        {
            InitializeComponent();
        }
    }
}
