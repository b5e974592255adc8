/*
 * Makes a tappable content container behave as a button. A tap runs TapGestureRecognizer_OnTapped,
 * then OnTappedAction, which starts the ColorMe feedback animations without awaiting them, yields
 * briefly, raises Tapped and then runs Command if CanExecute allows it. A bound Command drives
 * IsEnabled through its CanExecuteChanged event, and a new CommandParameter re-checks it. The
 * _isExecuting flag drops taps that arrive while an earlier tap is still being handled.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.Resources;
using BatMobile.SDK.Utils;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using SolbeRia.XForms.SDK.Utils;
using Colors = SolbeRia.XForms.SDK.Resources.Colors;

namespace BatMobile.SDK.Controls.Buttons
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContentButton
    {
        /// <summary>
        /// True from the start of an accepted tap until its command has run, so taps during the
        /// Task.Delay await are ignored.
        /// </summary>
        private bool _isExecuting;
        /// <summary>
        /// Each flag is set around the block in ColorMe that starts its animation and is checked
        /// before that block; they are protected so overrides of ColorMe share the same state.
        /// </summary>
        protected bool _coloringOpacity;
        protected bool _coloringBackground;
        protected bool _coloringText;
        protected bool _coloringFirstChildBackground;
        public ContentButton()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Raised once per accepted tap, after the feedback animation starts and before Command
        /// executes.
        /// </summary>
        public event EventHandler Tapped;

        #region Colors and Opacity

        /// <summary>
        /// The opacity Content fades to on tap; the default of 1 means no fade is started.
        /// </summary>
        public double ClickedOpacity
        {
            get => (double)GetValue(ClickedOpacityProperty);
            set => SetValue(ClickedOpacityProperty, value);
        }

        /// <summary>
        /// Targets Content's background; when set, it takes precedence and ClickedBackgroundColor
        /// is not animated.
        /// </summary>
        public Color ClickedInternalBackgroundColor
        {
            get => (Color)GetValue(ClickedInternalBackgroundColorProperty);
            set => SetValue(ClickedInternalBackgroundColorProperty, value);
        }

        public Color ClickedTextColor
        {
            get => (Color)GetValue(ClickedTextColorProperty);
            set => SetValue(ClickedTextColorProperty, value);
        }

        public Color ClickedBackgroundColor
        {
            get => (Color)GetValue(ClickedBackgroundColorProperty);
            set => SetValue(ClickedBackgroundColorProperty, value);
        }

        public Color ClickedFirstChildBackgroundColor
        {
            get => (Color)GetValue(ClickedFirstChildBackgroundColorProperty);
            set => SetValue(ClickedFirstChildBackgroundColorProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// Every Clicked color defaults to Colors.NullColor, which IsColorNull treats as "not set".
        /// </summary>
        public static readonly BindableProperty ClickedTextColorProperty =
            BindableProperty.Create("ClickedTextColor", typeof(Color), typeof(ContentButton), Colors.NullColor);

        public static readonly BindableProperty ClickedBackgroundColorProperty =
            BindableProperty.Create("ClickedBackgroundColor", typeof(Color), typeof(ContentButton), Colors.NullColor);

        public static readonly BindableProperty ClickedInternalBackgroundColorProperty =
            BindableProperty.Create("ClickedInternalBackgroundColor", typeof(Color), typeof(ContentButton), Colors.NullColor);

        public static readonly BindableProperty ClickedFirstChildBackgroundColorProperty =
            BindableProperty.Create("ClickedFirstChildBackgroundColorProperty", typeof(Color), typeof(ContentButton), Colors.NullColor);

        #endregion

        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(ContentButton), null, propertyChanged: OnCommandChanged);

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(ContentButton), null, propertyChanged: OnCommandParameterChanged);

        public static readonly BindableProperty ClickedOpacityProperty =
            BindableProperty.Create("ClickedOpacity", typeof(double), typeof(ContentButton), 1d);

        /// <summary>
        /// Unhooks the old command so it no longer toggles this button, then hooks the new one and
        /// computes IsEnabled at once; when the new value is null, IsEnabled keeps its last value.
        /// </summary>
        protected static void OnCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ContentButton button)
            {
                if (oldValue is ICommand oldCommand)
                {
                    oldCommand.CanExecuteChanged -= button.CommandCanExecuteChanged;
                }
                if (newValue is ICommand newCommand)
                {
                    newCommand.CanExecuteChanged += button.CommandCanExecuteChanged;
                    button.CommandCanExecuteChanged(null, null);
                }
            }
        }

        /// <summary>
        /// CanExecute depends on the parameter, so IsEnabled is recomputed whenever it changes.
        /// </summary>
        protected static void OnCommandParameterChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ContentButton button)
            {
                button.CommandCanExecuteChanged(null, null);
            }
        }

        /// <summary>
        /// With no Command the null-conditional yields null and ?? turns it into false, so the
        /// button is disabled; with a command, CanExecute(CommandParameter) decides.
        /// </summary>
        protected virtual void CommandCanExecuteChanged(object sender, EventArgs e)
        {
            IsEnabled = Command?.CanExecute(CommandParameter) ?? false;
        }

        protected async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            await OnTappedAction();
        }

        protected virtual async Task ColorMe()
        {
            // With every color at NullColor and ClickedOpacity at 1, nothing is configured, so the
            // method returns before creating any task.
            if (IsColorNull(ClickedBackgroundColor) && IsColorNull(ClickedTextColor) &&
                IsColorNull(ClickedFirstChildBackgroundColor) && IsColorNull(ClickedInternalBackgroundColor) &&
                ClickedOpacity == 1)
                return;

            List<Task> tasks = new List<Task>();

            #region New Coloring

            // else-if: the internal background and the button's own background are never animated
            // together.
            if (!IsColorNull(ClickedInternalBackgroundColor))
            {
                if (Content != null)
                {
                    _coloringBackground = true;
                    // ColorTo receives the target, the current Content color and a setter that
                    // writes each new value back to Content.
                    tasks.Add(this.ColorTo(ClickedInternalBackgroundColor, Content.BackgroundColor, c => Content.BackgroundColor = c, 25));
                    _coloringBackground = false;
                }
            }
            else if (!_coloringBackground && !IsColorNull(ClickedBackgroundColor))
            {
                _coloringBackground = true;
                tasks.Add(this.ColorTo(ClickedBackgroundColor, BackgroundColor, c => BackgroundColor = c, 25));
                _coloringBackground = false;
            }

            #endregion

            if (!_coloringText && !IsColorNull(ClickedTextColor))
            {
                _coloringText = true;
                // Only direct Label children of a layout are recolored, because OfType skips other
                // views and does not descend into nested layouts; a single Label content is
                // recolored itself, and any other content gets no text animation.
                switch (Content)
                {
                    case ILayoutController layout:
                        var textedChildren = layout.Children.OfType<Label>();
                        foreach (var textedChild in textedChildren)
                        {
                            tasks.Add(textedChild.ColorTo(ClickedTextColor, textedChild.TextColor, c => textedChild.TextColor = c, 25));
                        }

                        break;
                    case Label label:
                        tasks.Add(label.ColorTo(ClickedTextColor, label.TextColor, c => label.TextColor = c, 25));
                        break;
                }
                _coloringText = false;
            }

            // The "first child" here is Content itself, the same view the internal background
            // targets.
            if (!_coloringFirstChildBackground && !IsColorNull(ClickedFirstChildBackgroundColor))
            {
                _coloringFirstChildBackground = true;
                var childView = Content;
                if (childView != null)
                    tasks.Add(this.ColorTo(ClickedFirstChildBackgroundColor, childView.BackgroundColor,
                        c => childView.BackgroundColor = c, 50));
                _coloringFirstChildBackground = false;
            }

            // Fades Content's opacity, not the button's own.
            if (!_coloringOpacity && ClickedOpacity != 1)
            {
                _coloringOpacity = true;
                tasks.Add(this.CustomFadeTo(ClickedOpacity, Content.Opacity, o => Content.Opacity = o, 20));
                _coloringOpacity = false;
            }

            // With no tasks collected, for example when only ClickedInternalBackgroundColor is set
            // and Content is null, WhenAll completes at once.
            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Exact equality with the sentinel, so only Colors.NullColor itself counts as unset.
        /// </summary>
        protected bool IsColorNull(Color color) => color == Colors.NullColor;

        /// <summary>
        /// OnTappedAction calls this only after CanExecute returned true, so Command is non-null
        /// there.
        /// </summary>
        protected virtual void ExecuteCommand()
        {
            Command.Execute(CommandParameter);
        }

        /// <summary>
        /// ColorMe runs concurrently with the rest of this method. The 5 ms delay yields control
        /// before Tapped and the command run.
        /// </summary>
        public virtual async Task OnTappedAction()
        {
            if (!_isExecuting)
            {
                _isExecuting = true;
                ColorMe();
                await Task.Delay(5);
                Tapped?.Invoke(this, new EventArgs());
                if (Command?.CanExecute(CommandParameter) == true)
                {
                    ExecuteCommand();
                }
                _isExecuting = false;
            }
        }
    }
}
