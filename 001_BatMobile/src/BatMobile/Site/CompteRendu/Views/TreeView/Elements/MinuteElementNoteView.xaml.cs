/*
 * Code-behind for a XAML-compiled panel view; it builds its XAML content and exposes a
 * selection-mode flag that bindings can set.
 */
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Elements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MinuteElementNoteView : PancakeView
    {
        /// <summary>
        /// Stored through GetValue/SetValue rather than a field, so bindings and styles can change
        /// it and be notified of changes.
        /// </summary>
        public bool IsInSelectionMode
        {
            get => (bool) GetValue(IsInSelectionModeProperty);
            set => SetValue(IsInSelectionModeProperty, value);
        }

        public MinuteElementNoteView()
        {
            InitializeComponent();
        }
    }
}
