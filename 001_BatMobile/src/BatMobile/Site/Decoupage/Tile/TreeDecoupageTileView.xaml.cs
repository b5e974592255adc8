/*
 * Tile view for a tree node, built on a rounded button, exposing a bindable color and an optional
 * information command and deriving two read-only flags from them. Both flags are plain computed
 * properties, so the view raises change notifications itself whenever the command or the binding
 * context changes, letting bindings re-read them.
 */
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Decoupage.Tile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TreeDecoupageTileView : RoundedButton
    {
        #region Binding Properties 
        /// <summary>
        /// Defaults to transparent and binds one-way.
        /// </summary>
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create("Color", typeof(Color), typeof(TreeDecoupageTileView), Color.Transparent, defaultBindingMode: BindingMode.OneWay);
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>
        /// The change callback re-announces both derived flags, since neither is a bindable
        /// property and would otherwise never notify.
        /// </summary>
        public static readonly BindableProperty ShowInformationCommandProperty =
            BindableProperty.Create("ShowInformationCommand", typeof(ICommand), typeof(TreeDecoupageTileView), default(ICommand), BindingMode.OneWay, propertyChanged: OnShowInformationCommandChanged);
        public ICommand ShowInformationCommand
        {
            get => (ICommand)GetValue(ShowInformationCommandProperty);
            set => SetValue(ShowInformationCommandProperty, value);
        }

        /// <summary>
        /// True exactly when a command is set.
        /// </summary>
        public bool ShowInformationButton => ShowInformationCommand != null;

        public bool ShowCompletion
        {
            get
            {
                // Any other binding context, including null, yields false.
                if (BindingContext is INode<DecoupageBaseTileViewModel> treeNode)
                {
                    if (treeNode.Data is PartBaseTileVM partTile && partTile.IsInGDCModule)
                    {
                        // For an in-module part tile, completion shows only while no information
                        // command is set, so the two never appear together.
                        return !ShowInformationButton;
                    }
                }
                return false;
            }
        }
        #endregion Binding Properties

        #region Constructor / LifeCyle
        public TreeDecoupageTileView()
        {
            InitializeComponent();
        }
        #endregion Constructor / LifeCyle

        #region BindingProperties Methods

        /// <summary>
        /// Bindables of any other type are ignored.
        /// </summary>
        private static void OnShowInformationCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if(bindable is TreeDecoupageTileView view)
            {
                view.OnPropertyChanged(nameof(ShowInformationButton));
                view.OnPropertyChanged(nameof(ShowCompletion));
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // ShowCompletion reads the node's data, so a new context must trigger a re-read.
            OnPropertyChanged(nameof(ShowCompletion));
        }
        #endregion BindingProperties Methods
    }
}
