// Replaces Rg.Plugins.Popup's PopupPage (package Rg.Plugins.Popup): a page shown above the others through PopupNavigation.
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://rotorgames.com", "Rg.Plugins.Popup.Pages")]
[assembly: XmlnsDefinition("http://rotorgames.com", "Rg.Plugins.Popup.Animations")]

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty = BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);
        public static readonly BindableProperty HasSystemPaddingProperty = BindableProperty.Create(nameof(HasSystemPadding), typeof(bool), typeof(PopupPage), true);
        public static readonly BindableProperty BackgroundInputTransparentProperty = BindableProperty.Create(nameof(BackgroundInputTransparent), typeof(bool), typeof(PopupPage), false);
        public static readonly BindableProperty IsAnimationEnabledProperty = BindableProperty.Create(nameof(IsAnimationEnabled), typeof(bool), typeof(PopupPage), true);
        /// <summary>
        /// No default value is given, so Animation stays null until set, unlike the plugin, whose
        /// default is a ScaleAnimation.
        /// </summary>
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(nameof(Animation), typeof(IPopupAnimation), typeof(PopupPage));
        public static readonly BindableProperty BackgroundClickedCommandProperty = BindableProperty.Create(nameof(BackgroundClickedCommand), typeof(ICommand), typeof(PopupPage));

        public event EventHandler BackgroundClicked;

        public bool CloseWhenBackgroundIsClicked { get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty); set => SetValue(CloseWhenBackgroundIsClickedProperty, value); }
        /// <summary>
        /// Only stored in this stub, unlike the plugin's page, which pads its content by the
        /// system's insets when this is true.
        /// </summary>
        public bool HasSystemPadding { get => (bool)GetValue(HasSystemPaddingProperty); set => SetValue(HasSystemPaddingProperty, value); }
        /// <summary>
        /// Only stored in this stub, unlike the plugin, where true lets taps on the background
        /// reach the page below.
        /// </summary>
        public bool BackgroundInputTransparent { get => (bool)GetValue(BackgroundInputTransparentProperty); set => SetValue(BackgroundInputTransparentProperty, value); }
        public bool IsAnimationEnabled { get => (bool)GetValue(IsAnimationEnabledProperty); set => SetValue(IsAnimationEnabledProperty, value); }
        public IPopupAnimation Animation { get => (IPopupAnimation)GetValue(AnimationProperty); set => SetValue(AnimationProperty, value); }
        public ICommand BackgroundClickedCommand { get => (ICommand)GetValue(BackgroundClickedCommandProperty); set => SetValue(BackgroundClickedCommandProperty, value); }

        /// <summary>Called on a tap outside the content; true closes the popup.</summary>
        protected virtual bool OnBackgroundClicked() => CloseWhenBackgroundIsClicked;

        protected virtual void OnAppearingAnimationBegin() { }
        protected virtual void OnAppearingAnimationEnd() { }
        protected virtual Task OnAppearingAnimationEndAsync() => Task.CompletedTask;
        protected virtual void OnDisappearingAnimationBegin() { }
        protected virtual void OnDisappearingAnimationEnd() { }
        protected virtual Task OnDisappearingAnimationEndAsync() => Task.CompletedTask;

        /// <summary>Called by PopupNavigation around showing the page (no animation is played here).</summary>
        internal Task SendAppearingAnimation(bool begin)
        {
            if (begin) { OnAppearingAnimationBegin(); return Task.CompletedTask; }
            OnAppearingAnimationEnd();
            return OnAppearingAnimationEndAsync();
        }

        /// <summary>Called by PopupNavigation around removing the page.</summary>
        internal async Task SendDisappearingAnimation(bool begin)
        {
            if (begin) { OnDisappearingAnimationBegin(); return; }
            OnDisappearingAnimationEnd();
            await OnDisappearingAnimationEndAsync();
        }

        /// <summary>What the platform calls on a tap outside the content: raises BackgroundClicked, runs BackgroundClickedCommand and closes the popup when OnBackgroundClicked allows it.</summary>
        public async void SendBackgroundClick()
        {
            BackgroundClicked?.Invoke(this, EventArgs.Empty);
            if (BackgroundClickedCommand?.CanExecute(null) == true)
                BackgroundClickedCommand.Execute(null);
            if (OnBackgroundClicked())
                await PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}
