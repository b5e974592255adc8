/*
 * Holds the display data for one entry of a module history list as six bindable properties:
 * initials, an avatar, an avatar-loading flag, a module name, a date indicator and a full name.
 * Each value lives in the BindableObject store, so XAML bindings and code share one copy and get
 * the usual property-changed notifications. Every CLR property reads and writes through GetValue
 * and SetValue on its own BindableProperty. Every property-changed callback assigns the new value
 * back through that CLR property. No order of assignment is required, and an unset string reads as
 * null while the unset flag reads as false.
 */
using BatMobile.SDK.Behaviors;
using Humanizer;
using SolbeRia.Annotations;
using SolbeRia.PCL.ResourceBringer;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MoreLinq;
using System.IO;
using BatMobile.SDK.Behaviors;

namespace BatMobile.Site.Reserve.FormTabs.History.Base.Entities
{
    [Preserve(true)]
    public class ModuleHistoryElementViewModel : BindableObject
    {
        #region Bindables

        /// <summary>
        /// Initiales bindable
        /// </summary>
        [Preserve(true)]
        public static BindableProperty InitialesProperty =
            BindableProperty.Create(nameof(Initiales), typeof(string), typeof(ModuleHistoryElementViewModel), default(string), BindingMode.OneWay, propertyChanged:
                (c, a, b) =>
                {
                    // The callback receives the bindable object, the old value and the new value.
                    // The type test makes it act only when the object is this view model, and the
                    // old value is never used.
                    if (c is ModuleHistoryElementViewModel c1)
                    {
                        // The new value has already been stored when this runs, so this assignment
                        // writes the same string again; a null string passes through the cast
                        // unchanged.
                        c1.Initiales = (string)b;
                    }
                });

        /// <summary>
        /// Initiales to render.
        /// </summary>
        [Preserve(true)]
        public string Initiales
        {
            // Returns null until a value is set, because default(string) is the default passed to
            // Create.
            get => (string)this.GetValue(InitialesProperty);
            set => this.SetValue(InitialesProperty, value);
        }

        /// <summary>
        /// Is avatar loading bindable
        /// </summary>
        [Preserve(true)]
        public static BindableProperty IsAvatarLoadingProperty =
            BindableProperty.Create(nameof(IsAvatarLoading), typeof(bool), typeof(ModuleHistoryElementViewModel), default(bool), BindingMode.OneWay, propertyChanged:
                (c, a, b) =>
                {
                    if (c is ModuleHistoryElementViewModel c1)
                    {
                        // Unboxes the new value; the property is declared as bool with a false
                        // default, so the boxed value is always a bool.
                        c1.IsAvatarLoading = (bool)b;
                    }
                });

        /// <summary>
        /// Constructor method.
        /// </summary>
        [Preserve(true)]
        public ModuleHistoryElementViewModel()
        {
        }
        /// <summary>
        /// Flag to influance on is avatar loading.
        /// </summary>
        [Preserve(true)]
        public bool IsAvatarLoading
        {
            // Reads false until a value is set, from the default(bool) given to Create.
            get => (bool)this.GetValue(IsAvatarLoadingProperty);
            set => this.SetValue(IsAvatarLoadingProperty, value);
        }

        /// <summary>
        /// Avatar bindable
        /// </summary>
        [Preserve(true)]
        public static BindableProperty AvatarProperty =
            BindableProperty.Create(nameof(Avatar), typeof(string), typeof(ModuleHistoryElementViewModel), default(string), BindingMode.OneWay, propertyChanged:
                (c, a, b) =>
                {
                    if (c is ModuleHistoryElementViewModel c1)
                    {
                        // Writes the incoming avatar string back through the setter, matching the
                        // other callbacks; the text is not checked or loaded here.
                        c1.Avatar = (string)b;
                    }
                });

        /// <summary>
        /// Avatar to render.
        /// </summary>
        [Preserve(true)]
        public string Avatar
        {
            get => (string)this.GetValue(AvatarProperty);
            // SetValue stores the string and raises the change notifications that bindings listen
            // to.
            set => this.SetValue(AvatarProperty, value);
        }

        /// <summary>
        /// Module name bindable
        /// </summary>
        [Preserve(true)]
        public static BindableProperty ModuleNameProperty =
            BindableProperty.Create(nameof(ModuleName), typeof(string), typeof(ModuleHistoryElementViewModel), default(string), BindingMode.OneWay, propertyChanged:
                (c, a, b) =>
                {
                    // Like the other callbacks, this fires only for instances of this view model
                    // and copies the new value into ModuleName.
                    if (c is ModuleHistoryElementViewModel c1)
                    {
                        c1.ModuleName = (string)b;
                    }
                });

        /// <summary>
        /// Module name
        /// </summary>
        [Preserve(true)]
        public string ModuleName
        {
            get => (string)this.GetValue(ModuleNameProperty);
            // Bindings to ModuleName default to OneWay, as declared in Create, so a view only
            // reads it unless the binding asks for another mode.
            set => this.SetValue(ModuleNameProperty, value);
        }

        /// <summary>
        /// Date mark bindable
        /// </summary>
        [Preserve(true)]
        public static BindableProperty DateIndicatorProperty =
            BindableProperty.Create(nameof(DateIndicator), typeof(string), typeof(ModuleHistoryElementViewModel), default(string), BindingMode.OneWay, propertyChanged:
                (c, a, b) =>
                {
                    if (c is ModuleHistoryElementViewModel c1)
                    {
                        c1.DateIndicator = (string)b;
                    }
                });

        /// <summary>
        /// Date mark indicator to render.
        /// </summary>
        [Preserve(true)]
        public string DateIndicator
        {
            // DateIndicator is kept as ready-made text; this class never parses or formats a date.
            get => (string)this.GetValue(DateIndicatorProperty);
            set => this.SetValue(DateIndicatorProperty, value);
        }

        /// <summary>
        /// FullName bindable
        /// </summary>
        [Preserve(true)]
        public static BindableProperty FullNameProperty =
            BindableProperty.Create(nameof(FullName), typeof(string), typeof(ModuleHistoryElementViewModel), default(string), BindingMode.OneWay, propertyChanged:
                (c, a, b) =>
                {
                    if (c is ModuleHistoryElementViewModel c1)
                    {
                        c1.FullName = (string)b;
                    }
                });

        /// <summary>
        /// FullName to render.
        /// </summary>
        [Preserve(true)]
        public string FullName
        {
            // FullName and Initiales are separate properties, and nothing here derives one from
            // the other, so callers must set both.
            get => (string)this.GetValue(FullNameProperty);
            set => this.SetValue(FullNameProperty, value);
        }

        #endregion
    }
}
