/*
 * A tappable BoxView that, when TappedAsync handles a tap, can flash its background from white
 * back to its own color and then runs a bindable command. The _isExecuting flag makes taps that
 * arrive while an earlier tap is still animating get ignored, so overlapping taps do not stack
 * animations or commands.
 */
using System;
using System.Windows.Input;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BoxViewClickable : BoxView
    {
        #region BindableProperty

        /// <summary>
        /// Command run after the optional flash; when it is null, a tap only animates.
        /// </summary>
        public static readonly BindableProperty TappedCommandProperty = BindableProperty.Create("TappedCommand", typeof(ICommand), typeof(BoxViewClickable));
        public ICommand TappedCommand
        {
            get
            {
                return (ICommand)GetValue(TappedCommandProperty);
            }
            set
            {
                SetValue(TappedCommandProperty, value);
            }
        }
        // Quand true, il y aura un changement de couleur
        public static readonly BindableProperty NeedColoringProperty = BindableProperty.Create("NeedColoring", typeof(bool), typeof(BoxViewClickable), true);
        public bool NeedColoring
        {
            get
            {
                return (bool)GetValue(NeedColoringProperty);
            }
            set
            {
                SetValue(NeedColoringProperty, value);
            }
        }

        #endregion

        #region Attributs

        /// <summary>
        /// Set while a tap is being handled, so any further taps return early.
        /// </summary>
        private bool _isExecuting;

        #endregion

        #region Constructeur

        public BoxViewClickable()
        {
            this.InitializeComponent();
            _isExecuting = false;
        }

        #endregion

        #region Methods Events

        private async void TappedAsync(object sender, EventArgs e)
        {
            if (_isExecuting)
                return;

            _isExecuting = true;

            if (NeedColoring)
            {
                // Fades from white to the current BackgroundColor, writing each step back through
                // the lambda; the command runs only after this finishes.
                await this.ColorTo(Color.White, BackgroundColor, (c) => BackgroundColor = c, 25);
            }
            // Runs with a null parameter.
            TappedCommand?.Execute(null);

            // Clearing the flag here accepts taps again once the animation and command call are
            // done.
            _isExecuting = false;
        }

        #endregion
    }
}
