/*
 * Declares the bindable properties of a scrollable tree control, derived from ExtendedScrollView,
 * that shows an ITree root through a DataTemplateSelector and lets items be dragged onto drop
 * areas. Each property is registered once, statically, with BindableProperty.Create and a default
 * value, so styles, XAML and data bindings can set it. Only CanDrag and ShowDropAreasOnDragOnly
 * have change callbacks; the other properties are stored without reacting to changes here.
 */
using SolbeRia.XForms.SDK.Controls.DragAndDrop;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Runtime.CompilerServices;

namespace SolbeRia.XForms.SDK.Controls.TreeView
{
    public partial class TreeView : ExtendedScrollView
    {
        /// <summary>
        /// This field is read only once, when ContainerHoverIndicatorColorProperty is registered,
        /// because static initializers run in textual order. Assigning a new color later does not
        /// change that property's registered default.
        /// </summary>
        public static Color ContainerIndicatorColor = Color.FromHex("#2f2f2f");

        /// <summary>
        /// The root defaults to null and has no change callback, so setting it triggers no handler
        /// from this registration.
        /// </summary>
        public static readonly BindableProperty RootNodeProperty = BindableProperty.Create(
            propertyName: nameof(RootNode),
            returnType: typeof(ITree),
            declaringType: typeof(TreeView),
            defaultValue: default(ITree),
            propertyChanged: null,
            defaultBindingMode: BindingMode.OneWay
            );

        public static readonly BindableProperty ItemTemplateSelectorProperty = BindableProperty.Create(
            propertyName: nameof(ItemTemplateSelector),
            returnType: typeof(DataTemplateSelector),
            declaringType: typeof(TreeView),
            defaultValue: default(DataTemplateSelector)
            );

        /// <summary>
        /// Starts as false; every change is routed to OnCanDragChanged.
        /// </summary>
        public static readonly BindableProperty CanDragProperty = BindableProperty.Create(
            nameof(CanDrag),
            typeof(bool),
            typeof(TreeView),
            defaultValue: default(bool),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnCanDragChanged);

        public static readonly BindableProperty DropAreaColorProperty = BindableProperty.Create(
            nameof(DropAreaColor),
            typeof(Color),
            typeof(TreeView),
            Color.White,
            BindingMode.OneWay
            );

        public static readonly BindableProperty InnerPaddingProperty = BindableProperty.Create(
            nameof(InnerPadding),
            typeof(Thickness),
            typeof(TreeView),
            defaultValue: null,
            BindingMode.OneWay
            );
        

        /// <summary>
        /// The default mode is DragMode.LongPressNeeded unless a value is set.
        /// </summary>
        public static readonly BindableProperty DragModeProperty = BindableProperty.Create(
            nameof(DragMode),
            typeof(DragMode),
            typeof(TreeView),
            SolbeRia.XForms.SDK.Controls.DragAndDrop.DragMode.LongPressNeeded,
            BindingMode.OneWay
            );

        /// <summary>
        /// Starts as false; every change is routed to OnShowDropAreasOnDragOnlyChanged.
        /// </summary>
        public static readonly BindableProperty ShowDropAreasOnDragOnlyProperty = BindableProperty.Create(
            propertyName: nameof(ShowDropAreasOnDragOnly),
            returnType: typeof(bool),
            declaringType: typeof(TreeView),
            defaultValue: false, 
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnShowDropAreasOnDragOnlyChanged);

        public static readonly BindableProperty DropZoneTemplateProperty = BindableProperty.Create(
            nameof(DropZoneTemplate),
            typeof(ControlTemplate),
            typeof(TreeView),
            defaultValue: default(ControlTemplate),
            defaultBindingMode: BindingMode.OneWay
            );

        /// <summary>
        /// OneWayToSource makes the control push this value out to the bound source and never read
        /// it back, so a view model can observe the current drag context but cannot set it through
        /// the binding.
        /// </summary>
        public static readonly BindableProperty DragContextProperty = BindableProperty.Create(
            nameof(DragContext), 
            typeof(object), 
            typeof(TreeView), 
            default(object), 
            BindingMode.OneWayToSource
            );

        /// <summary>
        /// Defaults to 0.0, while the hovered height below defaults to 20.0.
        /// </summary>
        public static readonly BindableProperty DropAreasHeightProperty = BindableProperty.Create(
            nameof(DropAreasHeight),
            typeof(double),
            typeof(TreeView),
            defaultValue: 0.0,
            BindingMode.OneWay
        );

        public static readonly BindableProperty HoveredDropAreasHeightProperty = BindableProperty.Create(
            nameof(HoveredDropAreasHeight),
            typeof(double),
            typeof(TreeView),
            defaultValue: 20.0,
            BindingMode.OneWay
        );

        /// <summary>
        /// Takes its default from the static ContainerIndicatorColor value as it stood when the
        /// type was initialized.
        /// </summary>
        public static readonly BindableProperty ContainerHoverIndicatorColorProperty = BindableProperty.Create(
            nameof(ContainerHoverIndicatorColor),
            typeof(Color),
            typeof(TreeView),
            defaultValue: ContainerIndicatorColor,
            BindingMode.OneWay
        );

        /// <summary>
        /// The delegate returns a nullable double, so a caller can supply null instead of a height;
        /// the property itself defaults to a null delegate.
        /// </summary>
        public static readonly BindableProperty GetSkeletonLoaderHeightDelegateProperty = BindableProperty.Create(
            nameof(GetSkeletonLoaderHeightDelegate),
            typeof(Func<object, double?>),
            typeof(TreeView),
            defaultValue: null,
            BindingMode.OneWay
        );
    }
}
