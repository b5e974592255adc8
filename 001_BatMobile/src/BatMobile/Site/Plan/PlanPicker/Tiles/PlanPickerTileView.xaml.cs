/*
 * Code-behind for a XAML-defined tile view, whose constructor only loads the compiled markup.
 */
namespace BatMobile.Site.Plan.PlanPicker.Tiles {
    using System.Diagnostics.CodeAnalysis;
    using System.Timers;
    using Humanizer;
    using Rg.Plugins.Popup.Extensions;
    using SDK.Controls;
    using SDK.Utils;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <inheritdoc />
    /// <summary>
    /// Плитка на директории чертежа
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanPickerTileView : ContentView {
        /// <inheritdoc />
        public PlanPickerTileView() {
            // Builds the visual tree from the compiled XAML; elements named in the markup stay
            // null until this has run.
            this.InitializeComponent();
        }
    }
}
