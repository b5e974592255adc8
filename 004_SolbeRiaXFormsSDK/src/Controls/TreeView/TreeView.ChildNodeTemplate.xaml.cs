/*
 * Builds one node's visual tree for the tree view and returns it as a new StackLayout with no
 * spacing. The stack holds a TemplatedControl for the node's items, followed by a padded drop area
 * that wraps a styled Frame and an inner ContentView. LoadDataTemplate first creates every
 * element, markup extension, action, effect and behavior, then wires them in a fixed order. Named
 * references and static resources are each resolved through their own service provider. That
 * provider's object chain lists the local ancestors of the value's target and then the entries of
 * parentValues, so only dropFrame is found in the local name scope and "this" and "childrenStack"
 * must come from the outer objects. Each call builds a fresh, independent tree.
 */
#pragma warning disable
namespace SolbeRia.XForms.SDK.Controls.TreeView {
	using System;
	using System.Xml;
	using System.IO;
	using System.Reflection;
	using System.Collections;
	using System.Linq.Expressions;
	using System.Collections.Generic;
	using Xamarin.Forms.Xaml.Internals;
	using Xamarin.Forms.Xaml;
	using Xamarin.Forms;
	using SolbeRia.XForms.SDK.Animations.Actions;
	using SolbeRia.XForms.SDK.Controls.TreeView;
	using SolbeRia.XForms.SDK.Controls;
	using System.Windows.Input;

	public partial class TreeView : ExtendedScrollView {
		private sealed partial class ChildNodeTemplate {
			internal sealed partial class Loader {
				/// <summary>
				/// Outer objects appended after the local ancestors in every provider chain built
				/// below, copied in their stored order and never modified. LoadDataTemplate reads
				/// Length before each lookup, so this must be non-null before the call or the first
				/// chain allocation throws NullReferenceException. An empty array is accepted. In
				/// that case the lookups see only the local objects and the local name scope, which
				/// holds just dropFrame, so the outer names "this" and "childrenStack" have nowhere
				/// else to be found.
				/// </summary>
				internal object[] parentValues;
				/// <summary>
				/// Returns a newly built tree on every call and caches nothing, so the caller owns
				/// the returned StackLayout and everything hanging off it. There are two phases:
				/// all objects are created first, then wired. In the wiring, each element, action
				/// and behavior is fully configured before it is added to its container, effect
				/// list or behavior list. Keep that order when adding steps, because later steps
				/// rely on earlier registrations and on extensions whose Source and Path are
				/// already set.
				/// </summary>
				internal object LoadDataTemplate() {
					Xamarin.Forms.Xaml.ReferenceExtension childrenStackReference;
					// Each object is created inside the RegisterSourceInfo call and also kept in a
					// local, so the very instance registered for visual diagnostics is the one
					// configured below. Each is tied to a position in TreeView.xaml of this
					// library's assembly. The childrenStack reference and the isOpen binding
					// extension share one position, and so do several other reference and binding
					// pairs further down.
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(childrenStackReference = new global::Xamarin.Forms.Xaml.ReferenceExtension(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 119, 41);
					global::Xamarin.Forms.Xaml.BindingExtension isOpenBindingExtension;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(isOpenBindingExtension = new global::Xamarin.Forms.Xaml.BindingExtension(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 119, 41);
					global::Xamarin.Forms.Xaml.StaticResourceExtension nodeTemplateSelectorResource;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(nodeTemplateSelectorResource = new global::Xamarin.Forms.Xaml.StaticResourceExtension(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 120, 41);
					global::Xamarin.Forms.Xaml.BindingExtension itemBindingExtension;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(itemBindingExtension = new global::Xamarin.Forms.Xaml.BindingExtension(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 121, 41);
					TemplatedControl childrenControl;
					// childrenControl becomes the first child of rootStack. Its IsVisible,
					// ItemTemplate and Item are set only after the name scope exists and the
					// childrenStack reference and the template resource have been resolved through
					// their own provider chains.
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(childrenControl = new TemplatedControl(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 118, 38);
					global::Xamarin.Forms.Xaml.ReferenceExtension dropCommandSourceReference;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(dropCommandSourceReference = new global::Xamarin.Forms.Xaml.ReferenceExtension(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 128, 41);
					global::Xamarin.Forms.Xaml.BindingExtension dropCommandBindingExtension;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(dropCommandBindingExtension = new global::Xamarin.Forms.Xaml.BindingExtension(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 128, 41);
					global::Xamarin.Forms.Xaml.BindingExtension dropCommandParameterBindingExtension;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(dropCommandParameterBindingExtension = new global::Xamarin.Forms.Xaml.BindingExtension(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 129, 41);
					global::Xamarin.Forms.Xaml.ReferenceExtension deactivatedTargetReference;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(deactivatedTargetReference = new global::Xamarin.Forms.Xaml.ReferenceExtension(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 132, 49);
					global::Xamarin.Forms.Xaml.ReferenceExtension deactivatedHeightSourceReference;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(deactivatedHeightSourceReference = new global::Xamarin.Forms.Xaml.ReferenceExtension(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 133, 49);
					global::Xamarin.Forms.Xaml.BindingExtension deactivatedHeightBindingExtension;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(deactivatedHeightBindingExtension = new global::Xamarin.Forms.Xaml.BindingExtension(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 133, 49);
					global::Xamarin.Forms.Xaml.StaticResourceExtension deactivatedDurationResource;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(deactivatedDurationResource = new global::Xamarin.Forms.Xaml.StaticResourceExtension(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 134, 49);
					global::SolbeRia.XForms.SDK.Animations.Actions.SizeAndColorAction deactivatedAction;
					// Two separate SizeAndColorAction instances are created, one for the
					// deactivated and one for the activated state of the drop area. Both later
					// target dropFrame and read the same animationDuration resource, and they
					// differ only in the height property their FinalHeight is bound to. A single
					// shared instance would not work, because a second SetBinding on FinalHeight
					// would replace the first and both states would aim at the same height.
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(deactivatedAction = new global::SolbeRia.XForms.SDK.Animations.Actions.SizeAndColorAction(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 131, 46);
					global::Xamarin.Forms.Xaml.ReferenceExtension activatedTargetReference;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(activatedTargetReference = new global::Xamarin.Forms.Xaml.ReferenceExtension(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 138, 49);
					global::Xamarin.Forms.Xaml.ReferenceExtension activatedHeightSourceReference;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(activatedHeightSourceReference = new global::Xamarin.Forms.Xaml.ReferenceExtension(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 139, 49);
					global::Xamarin.Forms.Xaml.BindingExtension activatedHeightBindingExtension;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(activatedHeightBindingExtension = new global::Xamarin.Forms.Xaml.BindingExtension(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 139, 49);
					global::Xamarin.Forms.Xaml.StaticResourceExtension activatedDurationResource;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(activatedDurationResource = new global::Xamarin.Forms.Xaml.StaticResourceExtension(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 140, 49);
					global::SolbeRia.XForms.SDK.Animations.Actions.SizeAndColorAction activatedAction;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(activatedAction = new global::SolbeRia.XForms.SDK.Animations.Actions.SizeAndColorAction(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 137, 46);
					global::SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects.DroppableEffect droppableEffect;
					// The effect instance gets no properties of its own. Its configuration is
					// stored as four DroppableEffect attached properties on dropArea (command,
					// command parameter and the two actions). The instance joins dropArea.Effects
					// only after all of those have been set.
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(droppableEffect = new global::SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects.DroppableEffect(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 143, 46);
					global::Xamarin.Forms.Xaml.ReferenceExtension showSourceReference;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(showSourceReference = new global::Xamarin.Forms.Xaml.ReferenceExtension(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 147, 49);
					global::Xamarin.Forms.Xaml.BindingExtension showBindingExtension;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(showBindingExtension = new global::Xamarin.Forms.Xaml.BindingExtension(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 147, 49);
					global::Xamarin.Forms.Xaml.ReferenceExtension animationTargetReference;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(animationTargetReference = new global::Xamarin.Forms.Xaml.ReferenceExtension(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 148, 49);
					global::Xamarin.Forms.Xaml.ReferenceExtension dragContextSourceReference;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(dragContextSourceReference = new global::Xamarin.Forms.Xaml.ReferenceExtension(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 149, 49);
					global::Xamarin.Forms.Xaml.BindingExtension dragContextBindingExtension;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(dragContextBindingExtension = new global::Xamarin.Forms.Xaml.BindingExtension(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 149, 49);
					global::Xamarin.Forms.Xaml.BindingExtension dropContextBindingExtension;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(dropContextBindingExtension = new global::Xamarin.Forms.Xaml.BindingExtension(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 151, 49);
					global::Xamarin.Forms.Xaml.ReferenceExtension visibleHeightSourceReference;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(visibleHeightSourceReference = new global::Xamarin.Forms.Xaml.ReferenceExtension(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 152, 49);
					global::Xamarin.Forms.Xaml.BindingExtension visibleHeightBindingExtension;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(visibleHeightBindingExtension = new global::Xamarin.Forms.Xaml.BindingExtension(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 152, 49);
					DropAreaVisibilityBehavior visibilityBehavior;
					// The behavior receives six settings: Show, AnimationTarget, DragContext,
					// DropAtFirst, DropContext and VisibleHeightRequest. Most are bound to the
					// object named "this". It is added to dropArea's Behaviors only after every
					// one of them is in place.
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(visibilityBehavior = new DropAreaVisibilityBehavior(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 146, 46);
					global::Xamarin.Forms.Xaml.ReferenceExtension heightRequestSourceReference;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(heightRequestSourceReference = new global::Xamarin.Forms.Xaml.ReferenceExtension(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 156, 45);
					global::Xamarin.Forms.Xaml.BindingExtension heightRequestBindingExtension;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(heightRequestBindingExtension = new global::Xamarin.Forms.Xaml.BindingExtension(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 156, 45);
					global::Xamarin.Forms.Xaml.StaticResourceExtension dropAreaStyleResource;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(dropAreaStyleResource = new global::Xamarin.Forms.Xaml.StaticResourceExtension(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 157, 45);
					global::Xamarin.Forms.Xaml.ReferenceExtension dropZoneTemplateSourceReference;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(dropZoneTemplateSourceReference = new global::Xamarin.Forms.Xaml.ReferenceExtension(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 159, 49);
					global::Xamarin.Forms.Xaml.BindingExtension dropZoneTemplateBindingExtension;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(dropZoneTemplateBindingExtension = new global::Xamarin.Forms.Xaml.BindingExtension(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 159, 49);
					global::Xamarin.Forms.ContentView dropZoneView;
					// The containers are created leaves first: dropZoneView, then dropFrame,
					// dropArea and finally rootStack. None is attached to a parent here, so the
					// nesting is assembled from the inside out near the end of the method.
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(dropZoneView = new Xamarin.Forms.ContentView(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 158, 46);
					global::Xamarin.Forms.Frame dropFrame;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(dropFrame = new Xamarin.Forms.Frame(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 154, 42);
					global::Xamarin.Forms.ContentView dropArea;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(dropArea = new Xamarin.Forms.ContentView(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 125, 38);
					global::Xamarin.Forms.StackLayout rootStack;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(rootStack = new Xamarin.Forms.StackLayout(), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 115, 34);
					// The scope belongs to this tree alone. Each inflation of the template gets
					// its own dropFrame registration, so registering the same name in many copies
					// never collides in one shared scope.
					global::Xamarin.Forms.Internals.NameScope nameScope = new global::Xamarin.Forms.Internals.NameScope();
					// Attaching the scope to rootStack puts it where lookups find it: rootStack is
					// in every provider chain below, and each provider also receives nameScope
					// directly. dropFrame is registered before any reference to it is resolved, so
					// those references succeed even though dropFrame is not yet inside dropArea.
					global::Xamarin.Forms.Internals.NameScope.SetNameScope(rootStack, nameScope);
					((global::Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("dropFrame", dropFrame);
					// StyleId is only filled when empty, so an existing value is kept. A freshly
					// created Frame has none, so here it becomes "dropFrame", matching the
					// registered name.
					if (dropFrame.StyleId == null) {
						dropFrame.StyleId = "dropFrame";
					}
					// The stack adds no gap between childrenControl and dropArea. Any space
					// between a node's items and its drop area therefore comes only from
					// dropArea's vertical padding set further down.
					rootStack.SetValue(global::Xamarin.Forms.StackLayout.SpacingProperty, 0d);
					// childrenStack is not in the local scope, which holds only dropFrame. The
					// lookup has to find it through name scopes reachable from the objects in the
					// chain, in practice the outer objects from parentValues.
					childrenStackReference.Name = "childrenStack";
					// Each markup-extension lookup in this method gets its own service provider
					// with four services: a value target (object chain plus target property), a
					// reference provider, a XAML type resolver and source position info. The
					// pattern repeats below. Only the chain contents, the number of local entries
					// and the target property change from one lookup to the next.
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider childrenStackServiceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type childrenStackValueTargetType = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 childrenStackParentCount;
					// Local ancestors come first, innermost to outermost, then the outer objects.
					// With three local entries and parentValues.Length = 2, the array has 5 slots:
					// 0 holds isOpenBindingExtension, 1 childrenControl, 2 rootStack, and
					// Array.Copy places the two parent values in slots 3 and 4. Other lookups use
					// 2, 4 or 5 local slots, depending on how deeply their target is nested.
					global::System.Object[] childrenStackProviderChain = new global::System.Object[(childrenStackParentCount = parentValues.Length) + 3];
					global::System.Array.Copy(parentValues, 0, childrenStackProviderChain, 3, childrenStackParentCount);
					childrenStackProviderChain[0] = isOpenBindingExtension;
					childrenStackProviderChain[1] = childrenControl;
					childrenStackProviderChain[2] = rootStack;
					// The target property is the CLR Source property of BindingExtension, found by
					// reflection, because the resolved object is assigned to
					// isOpenBindingExtension.Source rather than to a bindable property. Passing
					// nameScope as well lets the lookup see the local registration even before the
					// tree is connected.
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider childrenStackValueTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(childrenStackProviderChain, global::System.Reflection.RuntimeReflectionExtensions.GetRuntimeProperty(typeof(global::Xamarin.Forms.Xaml.BindingExtension), "Source"), nameScope);
					childrenStackServiceProvider.Add(childrenStackValueTargetType, childrenStackValueTargetProvider);
					// The same provider object serves both IProvideValueTarget and
					// IReferenceProvider. The name search and the reported target therefore use
					// exactly the chain assembled above.
					childrenStackServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), childrenStackValueTargetProvider);
					global::System.Type childrenStackTypeResolverType = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver childrenStackNamespaceResolver = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					// These prefix mappings let the type resolver turn prefixed XAML type names
					// into CLR types. The same seven mappings, including the default and x
					// prefixes, are rebuilt for every lookup in this method.
					childrenStackNamespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
					childrenStackNamespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					childrenStackNamespaceResolver.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					childrenStackNamespaceResolver.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					childrenStackNamespaceResolver.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					childrenStackNamespaceResolver.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					childrenStackNamespaceResolver.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					// Types are resolved against the assembly that contains Loader. The
					// clr-namespace mappings, which name no assembly, therefore point into this
					// library.
					childrenStackServiceProvider.Add(childrenStackTypeResolverType, new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(childrenStackNamespaceResolver, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					// The recorded position lets a failure in ProvideValue refer back to the
					// matching spot in TreeView.xaml instead of to this method.
					childrenStackServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(119, 41)));
					// Returns the object registered as childrenStack in a scope reachable from the
					// chain, typed as object because it is only used as a binding Source. If no
					// reachable scope holds the name, ProvideValue throws and the template cannot
					// be built.
					object childrenStack = ((global::Xamarin.Forms.Xaml.IMarkupExtension)childrenStackReference).ProvideValue(childrenStackServiceProvider);
					isOpenBindingExtension.Source = childrenStack;
					// The path runs through childrenStack's BindingContext. Visibility therefore
					// follows the IsOpen value of whatever context childrenStack has at the time,
					// not this tree's own BindingContext. When that IsOpen is false,
					// childrenControl is hidden, and because of the zero spacing, dropArea sits
					// directly under whatever precedes rootStack's content.
					isOpenBindingExtension.Path = "BindingContext.IsOpen";
					// ProvideValue(null) works because a BindingExtension needs no services. It
					// copies the configured Source and Path into a new Binding, so both must be
					// set before this call; changing the extension afterwards does not affect the
					// returned Binding.
					Xamarin.Forms.BindingBase isOpenBinding = ((global::Xamarin.Forms.Xaml.IMarkupExtension<Xamarin.Forms.BindingBase>)isOpenBindingExtension).ProvideValue(null);
					childrenControl.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, isOpenBinding);
					nodeTemplateSelectorResource.Key = "nodeTemplateSelector";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider nodeTemplateSelectorServiceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type nodeTemplateSelectorValueTargetType = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 nodeTemplateSelectorParentCount;
					// Only two local entries are needed because the resource is applied straight
					// to childrenControl, which sits directly in rootStack.
					global::System.Object[] nodeTemplateSelectorProviderChain = new global::System.Object[(nodeTemplateSelectorParentCount = parentValues.Length) + 2];
					global::System.Array.Copy(parentValues, 0, nodeTemplateSelectorProviderChain, 2, nodeTemplateSelectorParentCount);
					nodeTemplateSelectorProviderChain[0] = childrenControl;
					nodeTemplateSelectorProviderChain[1] = rootStack;
					// The target property is TemplatedControl.ItemTemplateProperty. A static
					// resource lookup searches resources reachable from the objects in the chain,
					// so the outer objects in parentValues also matter for finding
					// nodeTemplateSelector.
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider nodeTemplateSelectorValueTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(nodeTemplateSelectorProviderChain, TemplatedControl.ItemTemplateProperty, nameScope);
					nodeTemplateSelectorServiceProvider.Add(nodeTemplateSelectorValueTargetType, nodeTemplateSelectorValueTargetProvider);
					nodeTemplateSelectorServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), nodeTemplateSelectorValueTargetProvider);
					global::System.Type nodeTemplateSelectorTypeResolverType = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver nodeTemplateSelectorNamespaceResolver = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					nodeTemplateSelectorNamespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
					nodeTemplateSelectorNamespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					nodeTemplateSelectorNamespaceResolver.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					nodeTemplateSelectorNamespaceResolver.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					nodeTemplateSelectorNamespaceResolver.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					nodeTemplateSelectorNamespaceResolver.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					nodeTemplateSelectorNamespaceResolver.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					nodeTemplateSelectorServiceProvider.Add(nodeTemplateSelectorTypeResolverType, new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(nodeTemplateSelectorNamespaceResolver, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					nodeTemplateSelectorServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(120, 41)));
					object nodeTemplateSelector = ((global::Xamarin.Forms.Xaml.IMarkupExtension)nodeTemplateSelectorResource).ProvideValue(nodeTemplateSelectorServiceProvider);
					// The cast accepts a DataTemplate or any type derived from it. A resource of
					// another type throws InvalidCastException here, and a missing key has already
					// failed inside ProvideValue. The template is fixed when this tree is built,
					// because a static resource is read only once.
					childrenControl.ItemTemplate = (global::Xamarin.Forms.DataTemplate)nodeTemplateSelector;
					// Path "." with no Source binds Item to the whole BindingContext of
					// childrenControl rather than to one of its members. The item therefore
					// changes whenever that context changes.
					itemBindingExtension.Path = ".";
					Xamarin.Forms.BindingBase itemBinding = ((global::Xamarin.Forms.Xaml.IMarkupExtension<Xamarin.Forms.BindingBase>)itemBindingExtension).ProvideValue(null);
					childrenControl.SetBinding(TemplatedControl.ItemProperty, itemBinding);
					// childrenControl is attached first, so in the zero-spacing stack it appears
					// above dropArea.
					rootStack.Children.Add(childrenControl);
					// Thickness(0, 4) gives 0 on the left and right and 4 on the top and bottom,
					// so dropArea is 8 units taller than its content. For example, with
					// DropAreasHeight = 12, dropFrame requests 12 and dropArea needs about 20.
					dropArea.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(0d, 4d));
					// InputTransparent keeps dropArea and its content from receiving touch input,
					// so taps reach what lies beneath it. The drop-related settings are attached
					// through the DroppableEffect properties that follow.
					dropArea.SetValue(global::Xamarin.Forms.VisualElement.InputTransparentProperty, true);
					// The object registered as "this" in an outer scope supplies every command,
					// height, flag, drag state and template bound from here to the end of the
					// method. Of the names resolved below, only dropFrame comes from the local
					// scope.
					dropCommandSourceReference.Name = "this";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider dropCommandSourceServiceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type dropCommandSourceValueTargetType = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 dropCommandSourceParentCount;
					global::System.Object[] dropCommandSourceProviderChain = new global::System.Object[(dropCommandSourceParentCount = parentValues.Length) + 3];
					global::System.Array.Copy(parentValues, 0, dropCommandSourceProviderChain, 3, dropCommandSourceParentCount);
					dropCommandSourceProviderChain[0] = dropCommandBindingExtension;
					dropCommandSourceProviderChain[1] = dropArea;
					dropCommandSourceProviderChain[2] = rootStack;
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider dropCommandSourceValueTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(dropCommandSourceProviderChain, global::System.Reflection.RuntimeReflectionExtensions.GetRuntimeProperty(typeof(global::Xamarin.Forms.Xaml.BindingExtension), "Source"), nameScope);
					dropCommandSourceServiceProvider.Add(dropCommandSourceValueTargetType, dropCommandSourceValueTargetProvider);
					dropCommandSourceServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), dropCommandSourceValueTargetProvider);
					global::System.Type dropCommandSourceTypeResolverType = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver dropCommandSourceNamespaceResolver = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					dropCommandSourceNamespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
					dropCommandSourceNamespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					dropCommandSourceNamespaceResolver.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					dropCommandSourceNamespaceResolver.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					dropCommandSourceNamespaceResolver.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					dropCommandSourceNamespaceResolver.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					dropCommandSourceNamespaceResolver.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					dropCommandSourceServiceProvider.Add(dropCommandSourceTypeResolverType, new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(dropCommandSourceNamespaceResolver, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					dropCommandSourceServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(128, 41)));
					// As with childrenStack, the result is the outer object named "this". If no
					// reachable scope defines it, ProvideValue throws and building stops at this
					// point.
					object dropCommandSource = ((global::Xamarin.Forms.Xaml.IMarkupExtension)dropCommandSourceReference).ProvideValue(dropCommandSourceServiceProvider);
					dropCommandBindingExtension.Source = dropCommandSource;
					// DropAfterNodeCommand is read from the object named "this". All copies built
					// under that same object bind to the same command, and individual nodes are
					// told apart only by the command parameter bound next.
					dropCommandBindingExtension.Path = "DropAfterNodeCommand";
					Xamarin.Forms.BindingBase dropCommandBinding = ((global::Xamarin.Forms.Xaml.IMarkupExtension<Xamarin.Forms.BindingBase>)dropCommandBindingExtension).ProvideValue(null);
					// DropCommand is a DroppableEffect attached property stored on dropArea. That
					// is why SetBinding is called on the element and not on droppableEffect.
					dropArea.SetBinding(global::SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects.DroppableEffect.DropCommandProperty, dropCommandBinding);
					// The parameter binds to dropArea's whole BindingContext without a Source. The
					// command therefore receives the context object of this copy of the template
					// rather than a shared value.
					dropCommandParameterBindingExtension.Path = ".";
					Xamarin.Forms.BindingBase dropCommandParameterBinding = ((global::Xamarin.Forms.Xaml.IMarkupExtension<Xamarin.Forms.BindingBase>)dropCommandParameterBindingExtension).ProvideValue(null);
					dropArea.SetBinding(global::SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects.DroppableEffect.DropCommandParameterProperty, dropCommandParameterBinding);
					// dropFrame is found in the local scope attached to rootStack, which sits in
					// the chain even though dropFrame is not yet inside dropArea. Without the
					// earlier RegisterName call, this reference would fail.
					deactivatedTargetReference.Name = "dropFrame";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider deactivatedTargetServiceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type deactivatedTargetValueTargetType = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 deactivatedTargetParentCount;
					global::System.Object[] deactivatedTargetProviderChain = new global::System.Object[(deactivatedTargetParentCount = parentValues.Length) + 3];
					global::System.Array.Copy(parentValues, 0, deactivatedTargetProviderChain, 3, deactivatedTargetParentCount);
					deactivatedTargetProviderChain[0] = deactivatedAction;
					deactivatedTargetProviderChain[1] = dropArea;
					deactivatedTargetProviderChain[2] = rootStack;
					// The resolved Frame goes into AnimationBase.TargetObjectProperty of
					// deactivatedAction. The chain is deactivatedAction, then dropArea (which will
					// hold it as an attached value), then rootStack.
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider deactivatedTargetValueTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(deactivatedTargetProviderChain, SolbeRia.XForms.SDK.Animations.AnimationBase.TargetObjectProperty, nameScope);
					deactivatedTargetServiceProvider.Add(deactivatedTargetValueTargetType, deactivatedTargetValueTargetProvider);
					deactivatedTargetServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), deactivatedTargetValueTargetProvider);
					global::System.Type deactivatedTargetTypeResolverType = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver deactivatedTargetNamespaceResolver = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					deactivatedTargetNamespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
					deactivatedTargetNamespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					deactivatedTargetNamespaceResolver.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					deactivatedTargetNamespaceResolver.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					deactivatedTargetNamespaceResolver.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					deactivatedTargetNamespaceResolver.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					deactivatedTargetNamespaceResolver.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					deactivatedTargetServiceProvider.Add(deactivatedTargetTypeResolverType, new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(deactivatedTargetNamespaceResolver, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					deactivatedTargetServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(132, 49)));
					object deactivatedTarget = ((global::Xamarin.Forms.Xaml.IMarkupExtension)deactivatedTargetReference).ProvideValue(deactivatedTargetServiceProvider);
					// The target is set once with SetValue rather than bound, so the action stays
					// pointed at this tree's own dropFrame for its lifetime.
					deactivatedAction.SetValue(SolbeRia.XForms.SDK.Animations.AnimationBase.TargetObjectProperty, deactivatedTarget);
					deactivatedHeightSourceReference.Name = "this";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider deactivatedHeightSourceServiceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type deactivatedHeightSourceValueTargetType = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 deactivatedHeightSourceParentCount;
					// Four local entries here: the binding extension, deactivatedAction, dropArea
					// and rootStack. With parentValues.Length = 2, the array has 6 slots and the
					// outer objects land in slots 4 and 5.
					global::System.Object[] deactivatedHeightSourceProviderChain = new global::System.Object[(deactivatedHeightSourceParentCount = parentValues.Length) + 4];
					global::System.Array.Copy(parentValues, 0, deactivatedHeightSourceProviderChain, 4, deactivatedHeightSourceParentCount);
					deactivatedHeightSourceProviderChain[0] = deactivatedHeightBindingExtension;
					deactivatedHeightSourceProviderChain[1] = deactivatedAction;
					deactivatedHeightSourceProviderChain[2] = dropArea;
					deactivatedHeightSourceProviderChain[3] = rootStack;
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider deactivatedHeightSourceValueTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(deactivatedHeightSourceProviderChain, global::System.Reflection.RuntimeReflectionExtensions.GetRuntimeProperty(typeof(global::Xamarin.Forms.Xaml.BindingExtension), "Source"), nameScope);
					deactivatedHeightSourceServiceProvider.Add(deactivatedHeightSourceValueTargetType, deactivatedHeightSourceValueTargetProvider);
					deactivatedHeightSourceServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), deactivatedHeightSourceValueTargetProvider);
					global::System.Type deactivatedHeightSourceTypeResolverType = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver deactivatedHeightSourceNamespaceResolver = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					deactivatedHeightSourceNamespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
					deactivatedHeightSourceNamespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					deactivatedHeightSourceNamespaceResolver.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					deactivatedHeightSourceNamespaceResolver.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					deactivatedHeightSourceNamespaceResolver.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					deactivatedHeightSourceNamespaceResolver.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					deactivatedHeightSourceNamespaceResolver.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					deactivatedHeightSourceServiceProvider.Add(deactivatedHeightSourceTypeResolverType, new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(deactivatedHeightSourceNamespaceResolver, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					deactivatedHeightSourceServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(133, 49)));
					object deactivatedHeightSource = ((global::Xamarin.Forms.Xaml.IMarkupExtension)deactivatedHeightSourceReference).ProvideValue(deactivatedHeightSourceServiceProvider);
					deactivatedHeightBindingExtension.Source = deactivatedHeightSource;
					// FinalHeight of the deactivated action follows DropAreasHeight on the object
					// named "this". That is the same value dropFrame.HeightRequest and the
					// behavior's VisibleHeightRequest use. With DropAreasHeight = 12 and
					// HoveredDropAreasHeight = 30, this action's final height is 12 and the
					// activated action's is 30.
					deactivatedHeightBindingExtension.Path = "DropAreasHeight";
					Xamarin.Forms.BindingBase deactivatedHeightBinding = ((global::Xamarin.Forms.Xaml.IMarkupExtension<Xamarin.Forms.BindingBase>)deactivatedHeightBindingExtension).ProvideValue(null);
					// Source was set explicitly, so this binding does not depend on
					// deactivatedAction's BindingContext. The action is only stored as a property
					// value and is not a child of any element here.
					deactivatedAction.SetBinding(global::SolbeRia.XForms.SDK.Animations.Actions.SizeAndColorAction.FinalHeightProperty, deactivatedHeightBinding);
					// Both actions use the same animationDuration key, so they read one value.
					// That value is fixed per tree at build time, because a static resource is
					// looked up once.
					deactivatedDurationResource.Key = "animationDuration";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider deactivatedDurationServiceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type deactivatedDurationValueTargetType = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 deactivatedDurationParentCount;
					global::System.Object[] deactivatedDurationProviderChain = new global::System.Object[(deactivatedDurationParentCount = parentValues.Length) + 3];
					global::System.Array.Copy(parentValues, 0, deactivatedDurationProviderChain, 3, deactivatedDurationParentCount);
					deactivatedDurationProviderChain[0] = deactivatedAction;
					deactivatedDurationProviderChain[1] = dropArea;
					deactivatedDurationProviderChain[2] = rootStack;
					// The target property is AnimationBase.DurationProperty. The chain has three
					// local entries because the value goes straight onto deactivatedAction.
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider deactivatedDurationValueTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(deactivatedDurationProviderChain, SolbeRia.XForms.SDK.Animations.AnimationBase.DurationProperty, nameScope);
					deactivatedDurationServiceProvider.Add(deactivatedDurationValueTargetType, deactivatedDurationValueTargetProvider);
					deactivatedDurationServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), deactivatedDurationValueTargetProvider);
					global::System.Type deactivatedDurationTypeResolverType = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver deactivatedDurationNamespaceResolver = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					deactivatedDurationNamespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
					deactivatedDurationNamespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					deactivatedDurationNamespaceResolver.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					deactivatedDurationNamespaceResolver.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					deactivatedDurationNamespaceResolver.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					deactivatedDurationNamespaceResolver.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					deactivatedDurationNamespaceResolver.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					deactivatedDurationServiceProvider.Add(deactivatedDurationTypeResolverType, new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(deactivatedDurationNamespaceResolver, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					deactivatedDurationServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(134, 49)));
					object deactivatedDuration = ((global::Xamarin.Forms.Xaml.IMarkupExtension)deactivatedDurationResource).ProvideValue(deactivatedDurationServiceProvider);
					// The (int) unboxing requires the resource to be stored as a boxed Int32. A
					// resource holding a double such as 250.0 throws InvalidCastException here
					// even though the value is whole.
					deactivatedAction.Duration = (int)deactivatedDuration;
					// DeactivatedAction is stored as a DroppableEffect attached property on
					// dropArea. It is set only after the action has its target, its final-height
					// binding and its duration.
					dropArea.SetValue(SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects.DroppableEffect.DeactivatedActionProperty, deactivatedAction);
					// The activated action resolves dropFrame separately through the same local
					// scope, so both actions animate the very same Frame instance.
					activatedTargetReference.Name = "dropFrame";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider activatedTargetServiceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type activatedTargetValueTargetType = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 activatedTargetParentCount;
					global::System.Object[] activatedTargetProviderChain = new global::System.Object[(activatedTargetParentCount = parentValues.Length) + 3];
					global::System.Array.Copy(parentValues, 0, activatedTargetProviderChain, 3, activatedTargetParentCount);
					activatedTargetProviderChain[0] = activatedAction;
					activatedTargetProviderChain[1] = dropArea;
					activatedTargetProviderChain[2] = rootStack;
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider activatedTargetValueTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(activatedTargetProviderChain, SolbeRia.XForms.SDK.Animations.AnimationBase.TargetObjectProperty, nameScope);
					activatedTargetServiceProvider.Add(activatedTargetValueTargetType, activatedTargetValueTargetProvider);
					activatedTargetServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), activatedTargetValueTargetProvider);
					global::System.Type activatedTargetTypeResolverType = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver activatedTargetNamespaceResolver = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					activatedTargetNamespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
					activatedTargetNamespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					activatedTargetNamespaceResolver.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					activatedTargetNamespaceResolver.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					activatedTargetNamespaceResolver.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					activatedTargetNamespaceResolver.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					activatedTargetNamespaceResolver.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					activatedTargetServiceProvider.Add(activatedTargetTypeResolverType, new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(activatedTargetNamespaceResolver, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					activatedTargetServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(138, 49)));
					object activatedTarget = ((global::Xamarin.Forms.Xaml.IMarkupExtension)activatedTargetReference).ProvideValue(activatedTargetServiceProvider);
					activatedAction.SetValue(SolbeRia.XForms.SDK.Animations.AnimationBase.TargetObjectProperty, activatedTarget);
					activatedHeightSourceReference.Name = "this";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider activatedHeightSourceServiceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type activatedHeightSourceValueTargetType = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 activatedHeightSourceParentCount;
					// Same four-entry layout as for the deactivated height: binding extension,
					// activatedAction, dropArea, rootStack, then the outer objects.
					global::System.Object[] activatedHeightSourceProviderChain = new global::System.Object[(activatedHeightSourceParentCount = parentValues.Length) + 4];
					global::System.Array.Copy(parentValues, 0, activatedHeightSourceProviderChain, 4, activatedHeightSourceParentCount);
					activatedHeightSourceProviderChain[0] = activatedHeightBindingExtension;
					activatedHeightSourceProviderChain[1] = activatedAction;
					activatedHeightSourceProviderChain[2] = dropArea;
					activatedHeightSourceProviderChain[3] = rootStack;
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider activatedHeightSourceValueTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(activatedHeightSourceProviderChain, global::System.Reflection.RuntimeReflectionExtensions.GetRuntimeProperty(typeof(global::Xamarin.Forms.Xaml.BindingExtension), "Source"), nameScope);
					activatedHeightSourceServiceProvider.Add(activatedHeightSourceValueTargetType, activatedHeightSourceValueTargetProvider);
					activatedHeightSourceServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), activatedHeightSourceValueTargetProvider);
					global::System.Type activatedHeightSourceTypeResolverType = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver activatedHeightSourceNamespaceResolver = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					activatedHeightSourceNamespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
					activatedHeightSourceNamespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					activatedHeightSourceNamespaceResolver.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					activatedHeightSourceNamespaceResolver.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					activatedHeightSourceNamespaceResolver.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					activatedHeightSourceNamespaceResolver.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					activatedHeightSourceNamespaceResolver.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					activatedHeightSourceServiceProvider.Add(activatedHeightSourceTypeResolverType, new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(activatedHeightSourceNamespaceResolver, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					activatedHeightSourceServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(139, 49)));
					object activatedHeightSource = ((global::Xamarin.Forms.Xaml.IMarkupExtension)activatedHeightSourceReference).ProvideValue(activatedHeightSourceServiceProvider);
					activatedHeightBindingExtension.Source = activatedHeightSource;
					// This is the only real difference from the deactivated action. FinalHeight
					// follows HoveredDropAreasHeight, so the two states can aim dropFrame at
					// different heights.
					activatedHeightBindingExtension.Path = "HoveredDropAreasHeight";
					Xamarin.Forms.BindingBase activatedHeightBinding = ((global::Xamarin.Forms.Xaml.IMarkupExtension<Xamarin.Forms.BindingBase>)activatedHeightBindingExtension).ProvideValue(null);
					activatedAction.SetBinding(SolbeRia.XForms.SDK.Animations.Actions.SizeAndColorAction.FinalHeightProperty, activatedHeightBinding);
					activatedDurationResource.Key = "animationDuration";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider activatedDurationServiceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type activatedDurationValueTargetType = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 activatedDurationParentCount;
					global::System.Object[] activatedDurationProviderChain = new global::System.Object[(activatedDurationParentCount = parentValues.Length) + 3];
					global::System.Array.Copy(parentValues, 0, activatedDurationProviderChain, 3, activatedDurationParentCount);
					activatedDurationProviderChain[0] = activatedAction;
					activatedDurationProviderChain[1] = dropArea;
					activatedDurationProviderChain[2] = rootStack;
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider activatedDurationValueTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(activatedDurationProviderChain, SolbeRia.XForms.SDK.Animations.AnimationBase.DurationProperty, nameScope);
					activatedDurationServiceProvider.Add(activatedDurationValueTargetType, activatedDurationValueTargetProvider);
					activatedDurationServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), activatedDurationValueTargetProvider);
					global::System.Type activatedDurationTypeResolverType = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver activatedDurationNamespaceResolver = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					activatedDurationNamespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
					activatedDurationNamespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					activatedDurationNamespaceResolver.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					activatedDurationNamespaceResolver.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					activatedDurationNamespaceResolver.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					activatedDurationNamespaceResolver.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					activatedDurationNamespaceResolver.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					activatedDurationServiceProvider.Add(activatedDurationTypeResolverType, new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(activatedDurationNamespaceResolver, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					activatedDurationServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(140, 49)));
					object activatedDuration = ((global::Xamarin.Forms.Xaml.IMarkupExtension)activatedDurationResource).ProvideValue(activatedDurationServiceProvider);
					// Same unboxing rule as before: animationDuration must be a boxed Int32, or
					// this cast throws.
					activatedAction.Duration = (int)activatedDuration;
					// ActivatedAction is the last of the four DroppableEffect attached properties
					// set on dropArea.
					dropArea.SetValue(SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects.DroppableEffect.ActivatedActionProperty, activatedAction);
					// The effect is added only after DropCommand, DropCommandParameter,
					// DeactivatedAction and ActivatedAction are all on dropArea, so all four are
					// present when the effect joins the element.
					dropArea.Effects.Add(droppableEffect);
					showSourceReference.Name = "this";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider showSourceServiceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type showSourceValueTargetType = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 showSourceParentCount;
					global::System.Object[] showSourceProviderChain = new global::System.Object[(showSourceParentCount = parentValues.Length) + 4];
					global::System.Array.Copy(parentValues, 0, showSourceProviderChain, 4, showSourceParentCount);
					showSourceProviderChain[0] = showBindingExtension;
					// In this chain, visibilityBehavior sits between the binding extension and
					// dropArea, matching how the behavior is attached to dropArea further down.
					showSourceProviderChain[1] = visibilityBehavior;
					showSourceProviderChain[2] = dropArea;
					showSourceProviderChain[3] = rootStack;
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider showSourceValueTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(showSourceProviderChain, global::System.Reflection.RuntimeReflectionExtensions.GetRuntimeProperty(typeof(global::Xamarin.Forms.Xaml.BindingExtension), "Source"), nameScope);
					showSourceServiceProvider.Add(showSourceValueTargetType, showSourceValueTargetProvider);
					showSourceServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), showSourceValueTargetProvider);
					global::System.Type showSourceTypeResolverType = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver showSourceNamespaceResolver = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					showSourceNamespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
					showSourceNamespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					showSourceNamespaceResolver.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					showSourceNamespaceResolver.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					showSourceNamespaceResolver.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					showSourceNamespaceResolver.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					showSourceNamespaceResolver.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					showSourceServiceProvider.Add(showSourceTypeResolverType, new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(showSourceNamespaceResolver, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					showSourceServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(147, 49)));
					object showSource = ((global::Xamarin.Forms.Xaml.IMarkupExtension)showSourceReference).ProvideValue(showSourceServiceProvider);
					showBindingExtension.Source = showSource;
					// Show follows ShowDropAreas on the object named "this", so a single flag on
					// that object drives the behavior in every copy built under it.
					showBindingExtension.Path = "ShowDropAreas";
					Xamarin.Forms.BindingBase showBinding = ((global::Xamarin.Forms.Xaml.IMarkupExtension<Xamarin.Forms.BindingBase>)showBindingExtension).ProvideValue(null);
					visibilityBehavior.SetBinding(DropAreaVisibilityBehavior.ShowProperty, showBinding);
					animationTargetReference.Name = "dropFrame";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider animationTargetServiceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type animationTargetValueTargetType = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 animationTargetParentCount;
					global::System.Object[] animationTargetProviderChain = new global::System.Object[(animationTargetParentCount = parentValues.Length) + 3];
					global::System.Array.Copy(parentValues, 0, animationTargetProviderChain, 3, animationTargetParentCount);
					animationTargetProviderChain[0] = visibilityBehavior;
					animationTargetProviderChain[1] = dropArea;
					animationTargetProviderChain[2] = rootStack;
					// Three local entries: visibilityBehavior receives the value, with dropArea
					// and rootStack above it. The target property is
					// DropAreaVisibilityBehavior.AnimationTargetProperty.
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider animationTargetValueTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(animationTargetProviderChain, DropAreaVisibilityBehavior.AnimationTargetProperty, nameScope);
					animationTargetServiceProvider.Add(animationTargetValueTargetType, animationTargetValueTargetProvider);
					animationTargetServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), animationTargetValueTargetProvider);
					global::System.Type animationTargetTypeResolverType = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver animationTargetNamespaceResolver = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					animationTargetNamespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
					animationTargetNamespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					animationTargetNamespaceResolver.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					animationTargetNamespaceResolver.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					animationTargetNamespaceResolver.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					animationTargetNamespaceResolver.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					animationTargetNamespaceResolver.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					animationTargetServiceProvider.Add(animationTargetTypeResolverType, new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(animationTargetNamespaceResolver, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					animationTargetServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(148, 49)));
					object animationTarget = ((global::Xamarin.Forms.Xaml.IMarkupExtension)animationTargetReference).ProvideValue(animationTargetServiceProvider);
					// The cast to View succeeds because the resolved object is dropFrame, a Frame.
					// The same Frame is also the target of both SizeAndColorActions.
					visibilityBehavior.AnimationTarget = (global::Xamarin.Forms.View)animationTarget;
					dragContextSourceReference.Name = "this";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider dragContextSourceServiceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type dragContextSourceValueTargetType = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 dragContextSourceParentCount;
					global::System.Object[] dragContextSourceProviderChain = new global::System.Object[(dragContextSourceParentCount = parentValues.Length) + 4];
					global::System.Array.Copy(parentValues, 0, dragContextSourceProviderChain, 4, dragContextSourceParentCount);
					dragContextSourceProviderChain[0] = dragContextBindingExtension;
					dragContextSourceProviderChain[1] = visibilityBehavior;
					dragContextSourceProviderChain[2] = dropArea;
					dragContextSourceProviderChain[3] = rootStack;
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider dragContextSourceValueTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(dragContextSourceProviderChain, global::System.Reflection.RuntimeReflectionExtensions.GetRuntimeProperty(typeof(global::Xamarin.Forms.Xaml.BindingExtension), "Source"), nameScope);
					dragContextSourceServiceProvider.Add(dragContextSourceValueTargetType, dragContextSourceValueTargetProvider);
					dragContextSourceServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), dragContextSourceValueTargetProvider);
					global::System.Type dragContextSourceTypeResolverType = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver dragContextSourceNamespaceResolver = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					dragContextSourceNamespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
					dragContextSourceNamespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					dragContextSourceNamespaceResolver.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					dragContextSourceNamespaceResolver.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					dragContextSourceNamespaceResolver.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					dragContextSourceNamespaceResolver.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					dragContextSourceNamespaceResolver.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					dragContextSourceServiceProvider.Add(dragContextSourceTypeResolverType, new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(dragContextSourceNamespaceResolver, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					dragContextSourceServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(149, 49)));
					object dragContextSource = ((global::Xamarin.Forms.Xaml.IMarkupExtension)dragContextSourceReference).ProvideValue(dragContextSourceServiceProvider);
					dragContextBindingExtension.Source = dragContextSource;
					// DragContext comes from the shared object named "this", while DropContext
					// below comes from the behavior's own BindingContext. The behavior thus
					// receives one value shared by all copies and one from its own context.
					dragContextBindingExtension.Path = "DragContext";
					Xamarin.Forms.BindingBase dragContextBinding = ((global::Xamarin.Forms.Xaml.IMarkupExtension<Xamarin.Forms.BindingBase>)dragContextBindingExtension).ProvideValue(null);
					visibilityBehavior.SetBinding(DropAreaVisibilityBehavior.DragContextProperty, dragContextBinding);
					// DropAtFirst is fixed to false rather than bound. In this tree the drop area
					// is placed after childrenControl, and its command is DropAfterNodeCommand.
					visibilityBehavior.SetValue(DropAreaVisibilityBehavior.DropAtFirstProperty, false);
					// Path "." without a Source resolves against visibilityBehavior's own
					// BindingContext, not dropArea's.
					dropContextBindingExtension.Path = ".";
					Xamarin.Forms.BindingBase dropContextBinding = ((global::Xamarin.Forms.Xaml.IMarkupExtension<Xamarin.Forms.BindingBase>)dropContextBindingExtension).ProvideValue(null);
					visibilityBehavior.SetBinding(DropAreaVisibilityBehavior.DropContextProperty, dropContextBinding);
					visibleHeightSourceReference.Name = "this";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider visibleHeightSourceServiceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type visibleHeightSourceValueTargetType = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 visibleHeightSourceParentCount;
					global::System.Object[] visibleHeightSourceProviderChain = new global::System.Object[(visibleHeightSourceParentCount = parentValues.Length) + 4];
					global::System.Array.Copy(parentValues, 0, visibleHeightSourceProviderChain, 4, visibleHeightSourceParentCount);
					visibleHeightSourceProviderChain[0] = visibleHeightBindingExtension;
					visibleHeightSourceProviderChain[1] = visibilityBehavior;
					visibleHeightSourceProviderChain[2] = dropArea;
					visibleHeightSourceProviderChain[3] = rootStack;
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider visibleHeightSourceValueTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(visibleHeightSourceProviderChain, global::System.Reflection.RuntimeReflectionExtensions.GetRuntimeProperty(typeof(global::Xamarin.Forms.Xaml.BindingExtension), "Source"), nameScope);
					visibleHeightSourceServiceProvider.Add(visibleHeightSourceValueTargetType, visibleHeightSourceValueTargetProvider);
					visibleHeightSourceServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), visibleHeightSourceValueTargetProvider);
					global::System.Type visibleHeightSourceTypeResolverType = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver visibleHeightSourceNamespaceResolver = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					visibleHeightSourceNamespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
					visibleHeightSourceNamespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					visibleHeightSourceNamespaceResolver.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					visibleHeightSourceNamespaceResolver.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					visibleHeightSourceNamespaceResolver.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					visibleHeightSourceNamespaceResolver.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					visibleHeightSourceNamespaceResolver.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					visibleHeightSourceServiceProvider.Add(visibleHeightSourceTypeResolverType, new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(visibleHeightSourceNamespaceResolver, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					visibleHeightSourceServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(152, 49)));
					object visibleHeightSource = ((global::Xamarin.Forms.Xaml.IMarkupExtension)visibleHeightSourceReference).ProvideValue(visibleHeightSourceServiceProvider);
					visibleHeightBindingExtension.Source = visibleHeightSource;
					visibleHeightBindingExtension.Path = "DropAreasHeight";
					Xamarin.Forms.BindingBase visibleHeightBinding = ((global::Xamarin.Forms.Xaml.IMarkupExtension<Xamarin.Forms.BindingBase>)visibleHeightBindingExtension).ProvideValue(null);
					// VisibleHeightRequest also uses DropAreasHeight, so the visible height,
					// dropFrame's HeightRequest and the deactivated final height all follow one
					// source value. Every binding of the behavior is in place before it is added
					// to dropArea.Behaviors.
					visibilityBehavior.SetBinding(DropAreaVisibilityBehavior.VisibleHeightRequestProperty, visibleHeightBinding);
					((global::System.Collections.Generic.ICollection<global::Xamarin.Forms.Behavior>)dropArea.GetValue(global::Xamarin.Forms.VisualElement.BehaviorsProperty)).Add(visibilityBehavior);
					heightRequestSourceReference.Name = "this";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider heightRequestSourceServiceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type heightRequestSourceValueTargetType = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 heightRequestSourceParentCount;
					global::System.Object[] heightRequestSourceProviderChain = new global::System.Object[(heightRequestSourceParentCount = parentValues.Length) + 4];
					global::System.Array.Copy(parentValues, 0, heightRequestSourceProviderChain, 4, heightRequestSourceParentCount);
					heightRequestSourceProviderChain[0] = heightRequestBindingExtension;
					// The HeightRequest binding lives on dropFrame, so this chain starts with
					// dropFrame under dropArea and rootStack.
					heightRequestSourceProviderChain[1] = dropFrame;
					heightRequestSourceProviderChain[2] = dropArea;
					heightRequestSourceProviderChain[3] = rootStack;
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider heightRequestSourceValueTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(heightRequestSourceProviderChain, global::System.Reflection.RuntimeReflectionExtensions.GetRuntimeProperty(typeof(global::Xamarin.Forms.Xaml.BindingExtension), "Source"), nameScope);
					heightRequestSourceServiceProvider.Add(heightRequestSourceValueTargetType, heightRequestSourceValueTargetProvider);
					heightRequestSourceServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), heightRequestSourceValueTargetProvider);
					global::System.Type heightRequestSourceTypeResolverType = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver heightRequestSourceNamespaceResolver = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					heightRequestSourceNamespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
					heightRequestSourceNamespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					heightRequestSourceNamespaceResolver.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					heightRequestSourceNamespaceResolver.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					heightRequestSourceNamespaceResolver.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					heightRequestSourceNamespaceResolver.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					heightRequestSourceNamespaceResolver.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					heightRequestSourceServiceProvider.Add(heightRequestSourceTypeResolverType, new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(heightRequestSourceNamespaceResolver, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					heightRequestSourceServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(156, 45)));
					object heightRequestSource = ((global::Xamarin.Forms.Xaml.IMarkupExtension)heightRequestSourceReference).ProvideValue(heightRequestSourceServiceProvider);
					heightRequestBindingExtension.Source = heightRequestSource;
					heightRequestBindingExtension.Path = "DropAreasHeight";
					Xamarin.Forms.BindingBase heightRequestBinding = ((global::Xamarin.Forms.Xaml.IMarkupExtension<Xamarin.Forms.BindingBase>)heightRequestBindingExtension).ProvideValue(null);
					// HeightRequest is bound locally on dropFrame before the style is assigned. In
					// Xamarin.Forms a style setter does not override a locally set or bound value,
					// so a HeightRequest setter in dropAreaStyle would not change this height.
					dropFrame.SetBinding(global::Xamarin.Forms.VisualElement.HeightRequestProperty, heightRequestBinding);
					dropAreaStyleResource.Key = "dropAreaStyle";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider dropAreaStyleServiceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type dropAreaStyleValueTargetType = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 dropAreaStyleParentCount;
					global::System.Object[] dropAreaStyleProviderChain = new global::System.Object[(dropAreaStyleParentCount = parentValues.Length) + 3];
					global::System.Array.Copy(parentValues, 0, dropAreaStyleProviderChain, 3, dropAreaStyleParentCount);
					dropAreaStyleProviderChain[0] = dropFrame;
					dropAreaStyleProviderChain[1] = dropArea;
					dropAreaStyleProviderChain[2] = rootStack;
					// The target property is VisualElement.StyleProperty. The chain starts at
					// dropFrame, so resources reachable from dropArea, rootStack and the outer
					// objects are searched.
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider dropAreaStyleValueTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(dropAreaStyleProviderChain, global::Xamarin.Forms.VisualElement.StyleProperty, nameScope);
					dropAreaStyleServiceProvider.Add(dropAreaStyleValueTargetType, dropAreaStyleValueTargetProvider);
					dropAreaStyleServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), dropAreaStyleValueTargetProvider);
					global::System.Type dropAreaStyleTypeResolverType = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver dropAreaStyleNamespaceResolver = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					dropAreaStyleNamespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
					dropAreaStyleNamespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					dropAreaStyleNamespaceResolver.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					dropAreaStyleNamespaceResolver.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					dropAreaStyleNamespaceResolver.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					dropAreaStyleNamespaceResolver.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					dropAreaStyleNamespaceResolver.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					dropAreaStyleServiceProvider.Add(dropAreaStyleTypeResolverType, new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(dropAreaStyleNamespaceResolver, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					dropAreaStyleServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(157, 45)));
					object dropAreaStyle = ((global::Xamarin.Forms.Xaml.IMarkupExtension)dropAreaStyleResource).ProvideValue(dropAreaStyleServiceProvider);
					// The (Style) cast requires dropAreaStyle to hold a Style. Because the lookup
					// is static, a later replacement of the resource does not reach trees that are
					// already built.
					dropFrame.Style = (global::Xamarin.Forms.Style)dropAreaStyle;
					dropZoneTemplateSourceReference.Name = "this";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider dropZoneTemplateSourceServiceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type dropZoneTemplateSourceValueTargetType = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 dropZoneTemplateSourceParentCount;
					// Five local entries, the deepest chain in this method: the binding extension,
					// dropZoneView, dropFrame, dropArea and rootStack. With parentValues.Length =
					// 2, the array has 7 slots and Array.Copy fills slots 5 and 6.
					global::System.Object[] dropZoneTemplateSourceProviderChain = new global::System.Object[(dropZoneTemplateSourceParentCount = parentValues.Length) + 5];
					global::System.Array.Copy(parentValues, 0, dropZoneTemplateSourceProviderChain, 5, dropZoneTemplateSourceParentCount);
					dropZoneTemplateSourceProviderChain[0] = dropZoneTemplateBindingExtension;
					dropZoneTemplateSourceProviderChain[1] = dropZoneView;
					dropZoneTemplateSourceProviderChain[2] = dropFrame;
					dropZoneTemplateSourceProviderChain[3] = dropArea;
					dropZoneTemplateSourceProviderChain[4] = rootStack;
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider dropZoneTemplateSourceValueTargetProvider = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(dropZoneTemplateSourceProviderChain, global::System.Reflection.RuntimeReflectionExtensions.GetRuntimeProperty(typeof(global::Xamarin.Forms.Xaml.BindingExtension), "Source"), nameScope);
					dropZoneTemplateSourceServiceProvider.Add(dropZoneTemplateSourceValueTargetType, dropZoneTemplateSourceValueTargetProvider);
					dropZoneTemplateSourceServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), dropZoneTemplateSourceValueTargetProvider);
					global::System.Type dropZoneTemplateSourceTypeResolverType = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver dropZoneTemplateSourceNamespaceResolver = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					dropZoneTemplateSourceNamespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
					dropZoneTemplateSourceNamespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					dropZoneTemplateSourceNamespaceResolver.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					dropZoneTemplateSourceNamespaceResolver.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					dropZoneTemplateSourceNamespaceResolver.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					dropZoneTemplateSourceNamespaceResolver.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					dropZoneTemplateSourceNamespaceResolver.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					dropZoneTemplateSourceServiceProvider.Add(dropZoneTemplateSourceTypeResolverType, new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(dropZoneTemplateSourceNamespaceResolver, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					dropZoneTemplateSourceServiceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(159, 49)));
					object dropZoneTemplateSource = ((global::Xamarin.Forms.Xaml.IMarkupExtension)dropZoneTemplateSourceReference).ProvideValue(dropZoneTemplateSourceServiceProvider);
					dropZoneTemplateBindingExtension.Source = dropZoneTemplateSource;
					dropZoneTemplateBindingExtension.Path = "DropZoneTemplate";
					Xamarin.Forms.BindingBase dropZoneTemplateBinding = ((global::Xamarin.Forms.Xaml.IMarkupExtension<Xamarin.Forms.BindingBase>)dropZoneTemplateBindingExtension).ProvideValue(null);
					// dropZoneView's ControlTemplate follows DropZoneTemplate on the object named
					// "this". Replacing that template on the source changes what is shown inside
					// dropFrame in every copy bound to it.
					dropZoneView.SetBinding(global::Xamarin.Forms.TemplatedView.ControlTemplateProperty, dropZoneTemplateBinding);
					// dropZoneView becomes dropFrame's only content, completing the innermost link
					// of dropArea, dropFrame, dropZoneView.
					dropFrame.SetValue(global::Xamarin.Forms.ContentView.ContentProperty, dropZoneView);
					// dropFrame is placed in dropArea only now, after its name was registered, its
					// height bound and its style applied.
					dropArea.SetValue(global::Xamarin.Forms.ContentView.ContentProperty, dropFrame);
					// dropArea is added second, so it follows childrenControl. The stack ends up
					// with exactly these two children.
					rootStack.Children.Add(dropArea);
					// The caller receives rootStack with the name scope attached. All further
					// state, including bindings, actions, effect and behavior, hangs off this
					// tree, and parentValues is only read, never changed.
					return rootStack;
				}
			}
		}
	}
}
#pragma warning restore
