using BatMobile.Site.CompteRendu.Models.Elements;

using SolbeRia.XForms.SDK.Controls.FontAwesome;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition.Note
{
    /// <summary>
    /// Control qui permet l'affichage des différentes valeurs de la taille d'une photo.<br />
    /// Il affiche les différentes tailles possible, et indique dans quel taillle se trouve l'image
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoSizeIndicator : ContentView
    {

        /// <summary>
        /// Defaults to Small, so before any binding sets a value the smallest square is
        /// highlighted. OneWay because the indicator only displays the size and never writes it
        /// back.
        /// </summary>
        public static readonly BindableProperty CurrentPhotoSizeProperty = BindableProperty.Create(nameof(CurrentPhotoSize), typeof(PhotoSize), typeof(PhotoSizeIndicator), PhotoSize.Small, BindingMode.OneWay);

        public PhotoSizeIndicator()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// La taille actuelle de l'image
        /// </summary>
        public PhotoSize CurrentPhotoSize
        {
            get => (PhotoSize)this.GetValue(PhotoSizeIndicator.CurrentPhotoSizeProperty);
            // Each DataTrigger in the XAML listens to this property through x:Reference
            // sizeSelector, so setting it re-colours the matching square.
            set => this.SetValue(PhotoSizeIndicator.CurrentPhotoSizeProperty, value);
        }
    }
}
