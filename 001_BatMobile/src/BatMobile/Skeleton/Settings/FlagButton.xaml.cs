/*
 * Turns a tap on a flag layout into a bound command call followed by a spin, and defines the view
 * model that holds each flag's image, language, selection and command. The command runs first,
 * then the layout turns around its Y axis and back. A static guard shared by all flag views drops
 * taps while any flag is spinning.
 */
using BatMobile.SDK.Utils;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Skeleton.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FAButtonFlag : ContentView
    {
        #region Property
        /// <summary>
        /// One-way bindable command run on each accepted tap; when it is unset or cannot execute,
        /// the tap only animates.
        /// </summary>
        public static readonly BindableProperty MajCommandProperty =
            BindableProperty.Create(
                nameof(MajCommand),
                typeof(Command),
                typeof(FAButtonFlag),
                default(Command),
                BindingMode.OneWay);
        public Command MajCommand
        {
            get { return (Command)GetValue(MajCommandProperty); }
            set { SetValue(MajCommandProperty, value); }
        }
        #endregion

        /// <summary>
        /// Static, so a spin on one flag view blocks taps on every flag view until it ends.
        /// </summary>
        private static bool _animationRunning = false;

        #region Constructor
        public FAButtonFlag()
        {

            InitializeComponent();
            TapGestureRecognizer FlagTap = new TapGestureRecognizer();
            FlagTap.Tapped += FlagLayout_Tapped;
            FlagLayout.GestureRecognizers.Add(FlagTap);
        }
        #endregion

        #region Action
        private async void FlagLayout_Tapped(object sender, EventArgs e)
        {
            await FlagAction();
        }
        /// <summary>
        /// Run : Animation of button clic
        /// </summary>
        private async Task FlagAction()
        {
            // The guard is set before the first await and cleared after the second, so taps during
            // the whole 1000 ms spin are ignored.
            if (!_animationRunning)
            {
                _animationRunning = true;

                if (MajCommand is Command && MajCommand.CanExecute(null))
                {
                    MajCommand.Execute(null);//Execute Command
                }
                // Turns to 360 degrees in 500 ms, then back to 0 in another 500 ms, so each later
                // spin starts again from 0.
                _ = await Task.WhenAll<bool>
                        (FlagLayout.RotateYTo(360, length: 500, easing: Easing.SpringOut));
                _ = await Task.WhenAll<bool>
                        (FlagLayout.RotateYTo(0, length: 500, easing: Easing.CubicIn));

                _animationRunning = false;
            }
        }
        #endregion
    }

    public class FlagButtonVM : ObservableObject
    {
        private bool _isSelected;

        public string Image { get; set; }
        public DefaultLanguage Language { get; set; }
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Raises the change notification even when the new value equals the old one.
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
        public Command MajLanguageCommand { get; set; } 


        #region Constructor
        public FlagButtonVM(DefaultLanguage lang, string img, Command cmd)
        {
            Image = img;
            Language = lang;
            MajLanguageCommand = cmd;
        }
        #endregion
    }
}
