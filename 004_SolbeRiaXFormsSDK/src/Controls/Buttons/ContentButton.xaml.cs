/*
 * Implements a tappable container whose tap raises the Tapped event and runs the bound Command,
 * and which can animate its pressed look. Calling ColorMeAsync(false) stores the current
 * background, label text colors, first child background and opacity in the temp fields and
 * animates them to the Clicked* values. A later ColorMeAsync(true) animates them back to the
 * stored values and clears the temps. An async lock makes the press and reset passes run one after
 * the other, and Colors.NullColor marks a Clicked* color as unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Nito.AsyncEx;
using SolbeRia.XForms.SDK.Resources;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolbeRia.XForms.SDK.Controls.Buttons
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContentButton
    {
        /// <summary>
        /// Length in milliseconds given to every color and opacity animation that ColorMeAsync
        /// starts.
        /// </summary>
        private const int ColorAnimationDuration = 50;

        /// <summary>
        /// Set while OnTappedAction runs, so a re-entrant tap in that window is ignored.
        /// </summary>
        private bool _isExecuting;

        /// <summary>
        /// Original colors and opacity captured by a press pass; a reset pass animates back to them
        /// and then clears them to null.
        /// </summary>
        private Color? _coloringBackgroundTemp;

        private Color? _coloringFirstChildBackgroundTemp;

        private double? _coloringOpacityTemp;

        /// <summary>
        /// Original label text colors in depth-first label order; a reset pass reads and removes
        /// them from the front in the same order.
        /// </summary>
        private List<Color> _coloringTextColorTemp = new List<Color>();

        /// <summary>
        /// Set while a pass animates that part and cleared once all its animations finish.
        /// </summary>
        protected bool _coloringOpacity;

        protected bool _coloringBackground;

        protected bool _coloringText;

        protected bool _coloringFirstChildBackground;

        /// <summary>
        /// Serializes ColorMeAsync passes, so a reset waits for a press animation that is still
        /// running.
        /// </summary>
        protected readonly AsyncLock _animationMutex = new AsyncLock();

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            nameof(TextColor),
            typeof(Color),
            typeof(ContentButton),
            Colors.NullColor,
            BindingMode.TwoWay,
            null,
            (bindable, oldValue, newValue) =>
            {
                // NullColor means unset, so labels keep their own colors until a real TextColor is
                // assigned.
                if (bindable is ContentButton contentButton &&
                    contentButton.TextColor != Colors.NullColor)
                    contentButton.ChangeLabelColorOfChild(contentButton.Children);
            });

        public static readonly BindableProperty ClickedTextColorProperty = BindableProperty.Create(
            nameof(ClickedTextColor),
            typeof(Color),
            typeof(ContentButton),
            Colors.NullColor,
            BindingMode.TwoWay,
            null);

        /// <summary>
        /// Used for the container element, and only when ClickedInternalBackgroundColor is unset.
        /// </summary>
        public static readonly BindableProperty ClickedBackgroundColorProperty = BindableProperty.Create(
            nameof(ClickedBackgroundColor),
            typeof(Color),
            typeof(ContentButton),
            Colors.NullColor,
            BindingMode.TwoWay,
            null);

        /// <summary>
        /// Applied to Content.BackgroundColor and takes priority over ClickedBackgroundColor.
        /// </summary>
        public static readonly BindableProperty ClickedInternalBackgroundColorProperty = BindableProperty.Create(
            nameof(ClickedInternalBackgroundColor),
            typeof(Color),
            typeof(ContentButton),
            Colors.NullColor,
            BindingMode.TwoWay,
            null);

        public static readonly BindableProperty ClickedFirstChildBackgroundColorProperty = BindableProperty.Create(
            nameof(ClickedFirstChildBackgroundColor),
            typeof(Color),
            typeof(ContentButton),
            Colors.NullColor,
            BindingMode.TwoWay,
            null);

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command),
            typeof(ICommand),
            typeof(ContentButton),
            null,
            propertyChanged: OnCommandChanged);

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            nameof(CommandParameter),
            typeof(object),
            typeof(ContentButton),
            null,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnCommandParameterChanged);

        /// <summary>
        /// The default of 1.0 means no opacity change on press.
        /// </summary>
        public static readonly BindableProperty ClickedOpacityProperty = BindableProperty.Create(
            propertyName: nameof(ClickedOpacity),
            returnType: typeof(double),
            declaringType: typeof(ContentButton),
            defaultValue: 1.0d,
            defaultBindingMode: BindingMode.TwoWay,
            validateValue: null,
            propertyChanged: null);

        public ContentButton()
        {
            InitializeComponent();
        }

        public double ClickedOpacity
        {
            get => (double) GetValue(ClickedOpacityProperty);
            set => SetValue(ClickedOpacityProperty, value);
        }

        public Color TextColor
        {
            get => (Color) GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public Color ClickedInternalBackgroundColor
        {
            get => (Color) GetValue(ClickedInternalBackgroundColorProperty);
            set => SetValue(ClickedInternalBackgroundColorProperty, value);
        }

        public Color ClickedTextColor
        {
            get => (Color) GetValue(ClickedTextColorProperty);
            set => SetValue(ClickedTextColorProperty, value);
        }

        public Color ClickedBackgroundColor
        {
            get => (Color) GetValue(ClickedBackgroundColorProperty);
            set => SetValue(ClickedBackgroundColorProperty, value);
        }

        public Color ClickedFirstChildBackgroundColor
        {
            get => (Color) GetValue(ClickedFirstChildBackgroundColorProperty);
            set => SetValue(ClickedFirstChildBackgroundColorProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand) GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// The element whose background takes ClickedBackgroundColor; subclasses can override it to
        /// point at an inner view.
        /// </summary>
        public virtual VisualElement ContainerElement => this;

        public event EventHandler Tapped;

        /// <summary>
        /// Walks layouts recursively and sets TextColor on every Label found at any depth.
        /// </summary>
        private void ChangeLabelColorOfChild(IReadOnlyList<Element> children)
        {
            foreach (var child in children)
                if (child is ILayoutController layoutController)
                    ChangeLabelColorOfChild(layoutController.Children);
                else if (child is Label label) label.TextColor = TextColor;
        }

        /// <summary>
        /// Uses the same depth-first order on press and reset, so the Nth label gets back the Nth
        /// stored color; this holds only if the label tree is unchanged between the two passes.
        /// </summary>
        private void OnClickChangeLabelColorOfChild(
            IReadOnlyList<Element> children,
            List<Task> tasks,
            bool resetColor)
        {
            foreach (var child in children)
                if (child is ILayoutController layoutController)
                {
                    OnClickChangeLabelColorOfChild(layoutController.Children, tasks, resetColor);
                }
                else if (child is Label label)
                {
                    // On press, each label's current color is queued so the reset pass can restore
                    // it.
                    if (!resetColor)
                        _coloringTextColorTemp.Add(label.TextColor);

                    tasks.Add(label.ColorTo(
                        label.TextColor,
                        resetColor
                            ? _coloringTextColorTemp.First()
                            : ClickedTextColor,
                        c => { label.TextColor = c; },
                        ColorAnimationDuration));

                    // Drops the consumed color, so the next label reads its own stored color from
                    // the front of the list.
                    if (resetColor)
                        _coloringTextColorTemp.RemoveAt(0);
                }
        }

        /// <summary>
        /// Moves the CanExecuteChanged subscription from the old command to the new one and then
        /// updates IsEnabled at once. When the new value is null, IsEnabled is not recomputed here.
        /// </summary>
        protected static void OnCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ContentButton contentView)
            {
                if (oldValue is ICommand oldCommand) oldCommand.CanExecuteChanged -= contentView.CommandCanExecuteChanged;

                if (newValue is ICommand newCommand)
                {
                    newCommand.CanExecuteChanged += contentView.CommandCanExecuteChanged;
                    contentView.CommandCanExecuteChanged(null, null);
                }
            }
        }

        protected static void OnCommandParameterChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A different parameter can change CanExecute, so IsEnabled is re-evaluated.
            if (bindable is ContentButton contentView) contentView.CommandCanExecuteChanged(null, null);
        }

        protected virtual void CommandCanExecuteChanged(object sender, EventArgs e)
        {
            // A null Command disables the button.
            IsEnabled = Command?.CanExecute(CommandParameter) ?? false;
        }

        protected async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            await OnTappedAction();
        }

        /// <summary>
        /// True when at least one pressed-state value differs from its unset value, meaning at
        /// least one color is not NullColor or the opacity is not 1.
        /// </summary>
        protected bool CanColorButton()
        {
            return !IsColorNull(ClickedBackgroundColor)
                   || !IsColorNull(ClickedFirstChildBackgroundColor)
                   || !IsColorNull(ClickedTextColor)
                   || !IsColorNull(ClickedInternalBackgroundColor)
                   || ClickedOpacity != 1;
        }

        protected bool IsColorNull(Color color)
        {
            return color == Colors.NullColor;
        }

        /// <summary>
        /// Called by OnTappedAction only after CanBeTapped has confirmed Command is non-null and
        /// executable.
        /// </summary>
        protected virtual void ExecuteCommand()
        {
            Command.Execute(CommandParameter);
        }

        /// <summary>
        /// With resetColor false it saves the originals and animates to the Clicked* values. With
        /// resetColor true each part animates back only if a press pass stored an original for it.
        /// For example, opacity 1.0 goes to ClickedOpacity 0.4 on press and back to 1.0 on reset.
        /// </summary>
        public virtual async Task ColorMeAsync(bool resetColor = false)
        {
            // Returns without taking the lock when no Clicked* value is set.
            if (!CanColorButton()) return;

            using (await _animationMutex.LockAsync())
            {
                var tasks = new List<Task>();

                // A reset with no saved background skips both background branches.
                if (!resetColor || _coloringBackgroundTemp != null)
                {
                    if (!IsColorNull(ClickedInternalBackgroundColor))
                    {
                        // A null Content skips the internal background, and ClickedBackgroundColor
                        // is not used as a fallback in that case.
                        if (Content != null)
                        {
                            _coloringBackground = true;
                            if (!resetColor) _coloringBackgroundTemp = Content.BackgroundColor;

                            tasks.Add(this.ColorTo(
                                Content.BackgroundColor,
                                resetColor
                                    ? _coloringBackgroundTemp.Value
                                    : ClickedInternalBackgroundColor,
                                c => { Content.BackgroundColor = c; },
                                ColorAnimationDuration));
                        }
                    }
                    else
                    {
                        // Reached only when ClickedInternalBackgroundColor is unset.
                        if (!_coloringBackground
                            && !IsColorNull(ClickedBackgroundColor)
                            && ContainerElement != null)
                        {
                            var innerParentView = ContainerElement;
                            _coloringBackground = true;
                            if (!resetColor) _coloringBackgroundTemp = innerParentView.BackgroundColor;

                            tasks.Add(innerParentView.ColorTo(
                                innerParentView.BackgroundColor,
                                resetColor
                                    ? _coloringBackgroundTemp.Value
                                    : ClickedBackgroundColor,
                                c => { innerParentView.BackgroundColor = c; },
                                ColorAnimationDuration));
                        }
                    }
                }

                if (!_coloringText && !IsColorNull(ClickedTextColor))
                {
                    // A reset runs only if a press queued label colors.
                    if (!resetColor || _coloringTextColorTemp.Any())
                    {
                        _coloringText = true;
                        // Colors a Content that is a single Label directly; otherwise it walks the
                        // button's Children for labels.
                        if (!(Content is ILayoutController))
                        {
                            if (Content is Label label)
                            {
                                if (!resetColor)
                                    _coloringTextColorTemp.Add(label.TextColor);

                                tasks.Add(label.ColorTo(
                                    label.TextColor,
                                    resetColor
                                        ? _coloringTextColorTemp.First()
                                        : ClickedTextColor,
                                    c => { label.TextColor = c; },
                                    ColorAnimationDuration));
                            }
                        }
                        else
                        {
                            OnClickChangeLabelColorOfChild(Children, tasks, resetColor);
                        }
                    }
                }

                if (!_coloringFirstChildBackground && !IsColorNull(ClickedFirstChildBackgroundColor))
                {
                    if (!resetColor || _coloringFirstChildBackgroundTemp != null)
                    {
                        _coloringFirstChildBackground = true;
                        // First throws if the button has no children. A first child that is not a
                        // View is left unchanged.
                        var firstChild = Children.First();
                        if (firstChild is View childView)
                        {
                            if (!resetColor) _coloringFirstChildBackgroundTemp = childView.BackgroundColor;

                            // Runs on this element's animation, but the setter writes the first
                            // child's background.
                            tasks.Add(this.ColorTo(
                                childView.BackgroundColor,
                                resetColor
                                    ? _coloringFirstChildBackgroundTemp.Value
                                    : ClickedFirstChildBackgroundColor,
                                c => { childView.BackgroundColor = c; },
                                ColorAnimationDuration));
                        }
                    }
                }

                if (!_coloringOpacity && ClickedOpacity != 1)
                {
                    if (!resetColor || _coloringOpacityTemp != null)
                    {
                        _coloringOpacity = true;
                        if (!resetColor) _coloringOpacityTemp = Opacity;

                        tasks.Add(this.CustomFadeTo(
                            Opacity,
                            resetColor
                                ? _coloringOpacityTemp.Value
                                : ClickedOpacity,
                            o => { Opacity = o; },
                            ColorAnimationDuration)
                        );
                    }
                }

                // The flags below are cleared only after every animation started in this pass has
                // finished.
                await Task.WhenAll(tasks);

                _coloringText = false;
                _coloringBackground = false;
                _coloringFirstChildBackground = false;
                _coloringOpacity = false;
                // Only a reset discards the saved originals. A second press before a reset
                // overwrites the single-value temps and appends more label colors to the list.
                if (resetColor)
                {
                    _coloringBackgroundTemp = null;
                    _coloringFirstChildBackgroundTemp = null;
                    _coloringOpacityTemp = null;
                    _coloringTextColorTemp.Clear();
                }
            }
        }

        /// <summary>
        /// Requires both IsEnabled and a non-null Command whose CanExecute returns true for the
        /// current parameter.
        /// </summary>
        public bool CanBeTapped()
        {
            if (!IsEnabled)
                return false;

            return Command?.CanExecute(CommandParameter) ?? false;
        }

        public virtual async Task OnTappedAction()
        {
            if (!_isExecuting)
            {
                _isExecuting = true;

                // Tapped is raised even when the command cannot run.
                Tapped?.Invoke(this, new EventArgs());

                if (CanBeTapped()) ExecuteCommand();

                _isExecuting = false;
            }
        }
    }
}
