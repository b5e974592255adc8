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
				internal object[] parentValues;
				/// <summary>
				/// Builds the visual for one tree node each time the template is instantiated. The
				/// result is a StackLayout with the node's children on top and a drop area below
				/// them. Every call creates new objects, so no two nodes share a control, action,
				/// effect or behavior.
				/// </summary>
				internal object LoadDataTemplate() {
					Xamarin.Forms.Xaml.ReferenceExtension a;
					// Each markup extension and element is created up front and tied to its XAML
					// position for diagnostics. Properties are assigned further down, so the
					// creation order here does not decide the binding order.
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(a = new global::Xamarin.Forms.Xaml.ReferenceExtension()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 119, 41);
					global::Xamarin.Forms.Xaml.BindingExtension c;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(c = new global::Xamarin.Forms.Xaml.BindingExtension()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 119, 41);
					global::Xamarin.Forms.Xaml.StaticResourceExtension e;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(e = new global::Xamarin.Forms.Xaml.StaticResourceExtension()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 120, 41);
					global::Xamarin.Forms.Xaml.BindingExtension g;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(g = new global::Xamarin.Forms.Xaml.BindingExtension()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 121, 41);
					TemplatedControl l;
					// The TemplatedControl shows the node's children. It becomes the first child
					// of the root stack, so it sits above the drop area.
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(l = new TemplatedControl()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 118, 38);
					global::Xamarin.Forms.Xaml.ReferenceExtension n;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(n = new global::Xamarin.Forms.Xaml.ReferenceExtension()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 128, 41);
					global::Xamarin.Forms.Xaml.BindingExtension o;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(o = new global::Xamarin.Forms.Xaml.BindingExtension()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 128, 41);
					global::Xamarin.Forms.Xaml.BindingExtension p;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(p = new global::Xamarin.Forms.Xaml.BindingExtension()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 129, 41);
					global::Xamarin.Forms.Xaml.ReferenceExtension r;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(r = new global::Xamarin.Forms.Xaml.ReferenceExtension()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 132, 49);
					global::Xamarin.Forms.Xaml.ReferenceExtension s;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(s = new global::Xamarin.Forms.Xaml.ReferenceExtension()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 133, 49);
					global::Xamarin.Forms.Xaml.BindingExtension t;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(t = new global::Xamarin.Forms.Xaml.BindingExtension()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 133, 49);
					global::Xamarin.Forms.Xaml.StaticResourceExtension v;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(v = new global::Xamarin.Forms.Xaml.StaticResourceExtension()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 134, 49);
					global::SolbeRia.XForms.SDK.Animations.Actions.SizeAndColorAction x;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(x = new global::SolbeRia.XForms.SDK.Animations.Actions.SizeAndColorAction()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 131, 46);
					global::Xamarin.Forms.Xaml.ReferenceExtension y;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(y = new global::Xamarin.Forms.Xaml.ReferenceExtension()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 138, 49);
					global::Xamarin.Forms.Xaml.ReferenceExtension @as;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(@as = new global::Xamarin.Forms.Xaml.ReferenceExtension()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 139, 49);
					global::Xamarin.Forms.Xaml.BindingExtension by;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(by = new global::Xamarin.Forms.Xaml.BindingExtension()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 139, 49);
					global::Xamarin.Forms.Xaml.StaticResourceExtension ci;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(ci = new global::Xamarin.Forms.Xaml.StaticResourceExtension()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 140, 49);
					global::SolbeRia.XForms.SDK.Animations.Actions.SizeAndColorAction ct;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(ct = new global::SolbeRia.XForms.SDK.Animations.Actions.SizeAndColorAction()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 137, 46);
					global::SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects.DroppableEffect @do;
					// The droppable effect makes the drop area react to drags. It is attached only
					// after both of its actions have been assigned to the drop area.
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(@do = new global::SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects.DroppableEffect()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 143, 46);
					global::Xamarin.Forms.Xaml.ReferenceExtension ft;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(ft = new global::Xamarin.Forms.Xaml.ReferenceExtension()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 147, 49);
					global::Xamarin.Forms.Xaml.BindingExtension id;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(id = new global::Xamarin.Forms.Xaml.BindingExtension()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 147, 49);
					global::Xamarin.Forms.Xaml.ReferenceExtension @if;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(@if = new global::Xamarin.Forms.Xaml.ReferenceExtension()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 148, 49);
					global::Xamarin.Forms.Xaml.ReferenceExtension @in;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(@in = new global::Xamarin.Forms.Xaml.ReferenceExtension()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 149, 49);
					global::Xamarin.Forms.Xaml.BindingExtension @is;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(@is = new global::Xamarin.Forms.Xaml.BindingExtension()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 149, 49);
					global::Xamarin.Forms.Xaml.BindingExtension no;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(no = new global::Xamarin.Forms.Xaml.BindingExtension()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 151, 49);
					global::Xamarin.Forms.Xaml.ReferenceExtension on;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(on = new global::Xamarin.Forms.Xaml.ReferenceExtension()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 152, 49);
					global::Xamarin.Forms.Xaml.BindingExtension @or;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(@or = new global::Xamarin.Forms.Xaml.BindingExtension()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 152, 49);
					DropAreaVisibilityBehavior pi;
					// This behavior expands and collapses the drop frame as a drag starts and
					// ends. It is added to the drop area's Behaviors only after all its bindings
					// and values are set.
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(pi = new DropAreaVisibilityBehavior()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 146, 46);
					global::Xamarin.Forms.Xaml.ReferenceExtension pu;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(pu = new global::Xamarin.Forms.Xaml.ReferenceExtension()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 156, 45);
					global::Xamarin.Forms.Xaml.BindingExtension pv;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(pv = new global::Xamarin.Forms.Xaml.BindingExtension()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 156, 45);
					global::Xamarin.Forms.Xaml.StaticResourceExtension pw;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(pw = new global::Xamarin.Forms.Xaml.StaticResourceExtension()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 157, 45);
					global::Xamarin.Forms.Xaml.ReferenceExtension px;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(px = new global::Xamarin.Forms.Xaml.ReferenceExtension()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 159, 49);
					global::Xamarin.Forms.Xaml.BindingExtension py;
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(py = new global::Xamarin.Forms.Xaml.BindingExtension()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 159, 49);
					global::Xamarin.Forms.ContentView pz;
					// The innermost ContentView holds whatever DropZoneTemplate supplies. It is
					// the only visible content of the drop frame.
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(pz = new Xamarin.Forms.ContentView()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 158, 46);
					global::Xamarin.Forms.Frame qa;
					// The Frame is the part of the drop area that changes size. Both animations
					// and the visibility behavior find it by the name "dropFrame".
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(qa = new Xamarin.Forms.Frame()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 154, 42);
					global::Xamarin.Forms.ContentView qb;
					// This ContentView carries the drop effect, its parameter bindings and the
					// visibility behavior. It wraps the frame, so the whole padded region accepts
					// the drop.
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(qb = new Xamarin.Forms.ContentView()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 125, 38);
					global::Xamarin.Forms.StackLayout qc;
					// The StackLayout is the root of the template and the object returned to the
					// caller.
					global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(qc = new Xamarin.Forms.StackLayout()), new global::System.Uri("Controls\\TreeView\\TreeView.xaml" + ";assembly=" + "SolbeRia.XForms.SDK", global::System.UriKind.RelativeOrAbsolute), 115, 34);
					global::Xamarin.Forms.Internals.NameScope qd = new global::Xamarin.Forms.Internals.NameScope();
					// Each node instance gets its own name scope on the root. This keeps
					// "dropFrame" pointing at this node's frame and not at the frame of another
					// node built from the same template.
					global::Xamarin.Forms.Internals.NameScope.SetNameScope((global::Xamarin.Forms.BindableObject)qc, (global::Xamarin.Forms.Internals.INameScope)qd);
					((global::Xamarin.Forms.Internals.INameScope)qd).RegisterName("dropFrame", (object)qa);
					// An existing StyleId is kept. The registered name is used only when none was
					// set.
					if (((global::Xamarin.Forms.Element)qa).StyleId == null) {
						((global::Xamarin.Forms.Element)qa).StyleId = "dropFrame";
					}
					((global::Xamarin.Forms.BindableObject)qc).SetValue(global::Xamarin.Forms.StackLayout.SpacingProperty, (object)0d);
					// "childrenStack" is not registered in this node's scope. It is resolved
					// through the enclosing values passed in parentValues.
					a.Name = "childrenStack";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider uo = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type uq = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 qe;
					// The provider chain lists the object being set first, then its ancestors from
					// innermost to outermost, then the caller's parentValues. Here that is
					// binding, TemplatedControl, root. A lookup depends on this order, so a
					// reordered chain can resolve names in the wrong scope.
					global::System.Object[] qf = new global::System.Object[(qe = parentValues.Length) + 3];
					global::System.Array.Copy(parentValues, 0, qf, 3, qe);
					qf[0] = c;
					qf[1] = l;
					qf[2] = qc;
					// The target property is Binding.Source, so the reference becomes the
					// binding's source object rather than a property value.
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider us = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(qf, (object)global::System.Reflection.RuntimeReflectionExtensions.GetRuntimeProperty(typeof(global::Xamarin.Forms.Xaml.BindingExtension), "Source"), (global::Xamarin.Forms.Internals.INameScope)qd);
					uo.Add(uq, (object)us);
					uo.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), us);
					global::System.Type uu = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver uv = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					// This prefix table mirrors the namespaces declared in the XAML. It lets type
					// names in the markup resolve during ProvideValue.
					uv.Add("", "http://xamarin.com/schemas/2014/forms");
					uv.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					uv.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					uv.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					uv.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					uv.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					uv.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					// Types are resolved against the assembly that holds this template.
					uo.Add(uu, (object)new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(uv, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					uo.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), (object)new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new global::Xamarin.Forms.Xaml.XmlLineInfo(119, 41)));
					// With the provider in place, the reference resolves to the named element.
					object qh = ((global::Xamarin.Forms.Xaml.IMarkupExtension)a).ProvideValue((global::System.IServiceProvider)uo);
					c.Source = qh;
					// The children are visible only while the bound node's IsOpen is true. If the
					// source has no BindingContext, or the context has no IsOpen, the binding
					// fails and the control stays at its default visibility.
					c.Path = "BindingContext.IsOpen";
					// No service provider is needed here because Source and Path are already set.
					Xamarin.Forms.BindingBase qi = ((global::Xamarin.Forms.Xaml.IMarkupExtension<Xamarin.Forms.BindingBase>)c).ProvideValue((global::System.IServiceProvider)null);
					((global::Xamarin.Forms.BindableObject)l).SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, qi);
					// The child item template comes from a resource keyed "nodeTemplateSelector".
					// The lookup fails at load time if no such resource exists in scope.
					e.Key = "nodeTemplateSelector";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider ux = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type uz = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 qj;
					// Same chain layout with two ancestors: the TemplatedControl first, then the
					// root stack.
					global::System.Object[] qk = new global::System.Object[(qj = parentValues.Length) + 2];
					global::System.Array.Copy(parentValues, 0, qk, 2, qj);
					qk[0] = l;
					qk[1] = qc;
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider vb = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(qk, (object)TemplatedControl.ItemTemplateProperty, (global::Xamarin.Forms.Internals.INameScope)qd);
					ux.Add(uz, (object)vb);
					ux.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), vb);
					global::System.Type vd = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver ve = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					ve.Add("", "http://xamarin.com/schemas/2014/forms");
					ve.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					ve.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					ve.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					ve.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					ve.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					ve.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					ux.Add(vd, (object)new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(ve, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					ux.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), (object)new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new global::Xamarin.Forms.Xaml.XmlLineInfo(120, 41)));
					object qm = ((global::Xamarin.Forms.Xaml.IMarkupExtension)e).ProvideValue((global::System.IServiceProvider)ux);
					// The resource must be a DataTemplate or a subclass such as a
					// DataTemplateSelector. Any other type throws InvalidCastException on this
					// cast.
					l.ItemTemplate = (global::Xamarin.Forms.DataTemplate)qm;
					// Path "." binds to the node's binding context itself, so each
					// TemplatedControl gets its own node as Item.
					g.Path = ".";
					Xamarin.Forms.BindingBase qn = ((global::Xamarin.Forms.Xaml.IMarkupExtension<Xamarin.Forms.BindingBase>)g).ProvideValue((global::System.IServiceProvider)null);
					((global::Xamarin.Forms.BindableObject)l).SetBinding(TemplatedControl.ItemProperty, qn);
					((global::Xamarin.Forms.Layout<global::Xamarin.Forms.View>)qc).Children.Add((global::Xamarin.Forms.View)l);
					((global::Xamarin.Forms.BindableObject)qb).SetValue(global::Xamarin.Forms.Layout.PaddingProperty, (object)new global::Xamarin.Forms.Thickness(0d, 4d));
					((global::Xamarin.Forms.BindableObject)qb).SetValue(global::Xamarin.Forms.VisualElement.InputTransparentProperty, (object)true);
					// "this" resolves to the TreeView through the outer scopes. The drop command
					// and the heights therefore come from the tree, not from the node.
					n.Name = "this";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider vg = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type vi = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 qo;
					global::System.Object[] qp = new global::System.Object[(qo = parentValues.Length) + 3];
					global::System.Array.Copy(parentValues, 0, qp, 3, qo);
					qp[0] = o;
					qp[1] = qb;
					qp[2] = qc;
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider vk = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(qp, (object)global::System.Reflection.RuntimeReflectionExtensions.GetRuntimeProperty(typeof(global::Xamarin.Forms.Xaml.BindingExtension), "Source"), (global::Xamarin.Forms.Internals.INameScope)qd);
					vg.Add(vi, (object)vk);
					vg.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), vk);
					global::System.Type vm = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver vn = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					vn.Add("", "http://xamarin.com/schemas/2014/forms");
					vn.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					vn.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					vn.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					vn.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					vn.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					vn.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					vg.Add(vm, (object)new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(vn, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					vg.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), (object)new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new global::Xamarin.Forms.Xaml.XmlLineInfo(128, 41)));
					object qr = ((global::Xamarin.Forms.Xaml.IMarkupExtension)n).ProvideValue((global::System.IServiceProvider)vg);
					o.Source = qr;
					// A drop onto this area runs the tree's DropAfterNodeCommand.
					o.Path = "DropAfterNodeCommand";
					Xamarin.Forms.BindingBase qs = ((global::Xamarin.Forms.Xaml.IMarkupExtension<Xamarin.Forms.BindingBase>)o).ProvideValue((global::System.IServiceProvider)null);
					((global::Xamarin.Forms.BindableObject)qb).SetBinding(global::SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects.DroppableEffect.DropCommandProperty, qs);
					// The command parameter is the node object itself. A handler can then insert
					// the dropped item after this particular node.
					p.Path = ".";
					Xamarin.Forms.BindingBase qt = ((global::Xamarin.Forms.Xaml.IMarkupExtension<Xamarin.Forms.BindingBase>)p).ProvideValue((global::System.IServiceProvider)null);
					((global::Xamarin.Forms.BindableObject)qb).SetBinding(global::SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects.DroppableEffect.DropCommandParameterProperty, qt);
					// Both animation actions target the same frame. The visibility behavior does
					// too.
					r.Name = "dropFrame";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider vp = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type vr = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 qu;
					global::System.Object[] qv = new global::System.Object[(qu = parentValues.Length) + 3];
					global::System.Array.Copy(parentValues, 0, qv, 3, qu);
					qv[0] = x;
					qv[1] = qb;
					qv[2] = qc;
					// The chain starts with the action because its TargetObject is the property
					// being set.
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider vt = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(qv, (object)SolbeRia.XForms.SDK.Animations.AnimationBase.TargetObjectProperty, (global::Xamarin.Forms.Internals.INameScope)qd);
					vp.Add(vr, (object)vt);
					vp.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), vt);
					global::System.Type vv = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver vw = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					vw.Add("", "http://xamarin.com/schemas/2014/forms");
					vw.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					vw.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					vw.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					vw.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					vw.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					vw.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					vp.Add(vv, (object)new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(vw, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					vp.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), (object)new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new global::Xamarin.Forms.Xaml.XmlLineInfo(132, 49)));
					object qx = ((global::Xamarin.Forms.Xaml.IMarkupExtension)r).ProvideValue((global::System.IServiceProvider)vp);
					// The deactivated action resizes the frame. It does not act on the padded
					// wrapper.
					x.SetValue(SolbeRia.XForms.SDK.Animations.AnimationBase.TargetObjectProperty, qx);
					s.Name = "this";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider vy = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type wa = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 qy;
					global::System.Object[] qz = new global::System.Object[(qy = parentValues.Length) + 4];
					global::System.Array.Copy(parentValues, 0, qz, 4, qy);
					qz[0] = t;
					qz[1] = x;
					qz[2] = qb;
					qz[3] = qc;
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider wc = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(qz, (object)global::System.Reflection.RuntimeReflectionExtensions.GetRuntimeProperty(typeof(global::Xamarin.Forms.Xaml.BindingExtension), "Source"), (global::Xamarin.Forms.Internals.INameScope)qd);
					vy.Add(wa, (object)wc);
					vy.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), wc);
					global::System.Type we = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver wf = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					wf.Add("", "http://xamarin.com/schemas/2014/forms");
					wf.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					wf.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					wf.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					wf.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					wf.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					wf.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					vy.Add(we, (object)new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(wf, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					vy.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), (object)new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new global::Xamarin.Forms.Xaml.XmlLineInfo(133, 49)));
					object rb = ((global::Xamarin.Forms.Xaml.IMarkupExtension)s).ProvideValue((global::System.IServiceProvider)vy);
					t.Source = rb;
					// When the drag leaves, the frame returns to the normal DropAreasHeight.
					t.Path = "DropAreasHeight";
					Xamarin.Forms.BindingBase rc = ((global::Xamarin.Forms.Xaml.IMarkupExtension<Xamarin.Forms.BindingBase>)t).ProvideValue((global::System.IServiceProvider)null);
					x.SetBinding(global::SolbeRia.XForms.SDK.Animations.Actions.SizeAndColorAction.FinalHeightProperty, rc);
					// Both actions read the same "animationDuration" resource, so shrinking and
					// growing take equal time.
					v.Key = "animationDuration";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider wh = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type wj = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 rd;
					global::System.Object[] re = new global::System.Object[(rd = parentValues.Length) + 3];
					global::System.Array.Copy(parentValues, 0, re, 3, rd);
					re[0] = x;
					re[1] = qb;
					re[2] = qc;
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider wl = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(re, (object)SolbeRia.XForms.SDK.Animations.AnimationBase.DurationProperty, (global::Xamarin.Forms.Internals.INameScope)qd);
					wh.Add(wj, (object)wl);
					wh.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), wl);
					global::System.Type wn = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver wo = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					wo.Add("", "http://xamarin.com/schemas/2014/forms");
					wo.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					wo.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					wo.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					wo.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					wo.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					wo.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					wh.Add(wn, (object)new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(wo, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					wh.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), (object)new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new global::Xamarin.Forms.Xaml.XmlLineInfo(134, 49)));
					object rg = ((global::Xamarin.Forms.Xaml.IMarkupExtension)v).ProvideValue((global::System.IServiceProvider)wh);
					// The resource must be a boxed int. A double or string value makes this
					// unboxing cast throw InvalidCastException.
					x.Duration = (int)rg;
					((global::Xamarin.Forms.BindableObject)qb).SetValue(SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects.DroppableEffect.DeactivatedActionProperty, (object)x);
					// The activated action targets the same frame as the deactivated one. The two
					// animations therefore move a single height back and forth.
					y.Name = "dropFrame";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider wq = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type ws = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 rh;
					global::System.Object[] ri = new global::System.Object[(rh = parentValues.Length) + 3];
					global::System.Array.Copy(parentValues, 0, ri, 3, rh);
					ri[0] = ct;
					ri[1] = qb;
					ri[2] = qc;
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider wu = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(ri, (object)SolbeRia.XForms.SDK.Animations.AnimationBase.TargetObjectProperty, (global::Xamarin.Forms.Internals.INameScope)qd);
					wq.Add(ws, (object)wu);
					wq.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), wu);
					global::System.Type ww = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver wx = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					wx.Add("", "http://xamarin.com/schemas/2014/forms");
					wx.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					wx.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					wx.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					wx.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					wx.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					wx.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					wq.Add(ww, (object)new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(wx, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					wq.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), (object)new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new global::Xamarin.Forms.Xaml.XmlLineInfo(138, 49)));
					object rk = ((global::Xamarin.Forms.Xaml.IMarkupExtension)y).ProvideValue((global::System.IServiceProvider)wq);
					ct.SetValue(SolbeRia.XForms.SDK.Animations.AnimationBase.TargetObjectProperty, rk);
					@as.Name = "this";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider wz = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type xb = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 rl;
					global::System.Object[] rm = new global::System.Object[(rl = parentValues.Length) + 4];
					global::System.Array.Copy(parentValues, 0, rm, 4, rl);
					rm[0] = by;
					rm[1] = ct;
					rm[2] = qb;
					rm[3] = qc;
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider xd = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(rm, (object)global::System.Reflection.RuntimeReflectionExtensions.GetRuntimeProperty(typeof(global::Xamarin.Forms.Xaml.BindingExtension), "Source"), (global::Xamarin.Forms.Internals.INameScope)qd);
					wz.Add(xb, (object)xd);
					wz.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), xd);
					global::System.Type xf = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver xg = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					xg.Add("", "http://xamarin.com/schemas/2014/forms");
					xg.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					xg.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					xg.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					xg.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					xg.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					xg.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					wz.Add(xf, (object)new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(xg, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					wz.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), (object)new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new global::Xamarin.Forms.Xaml.XmlLineInfo(139, 49)));
					object ro = ((global::Xamarin.Forms.Xaml.IMarkupExtension)@as).ProvideValue((global::System.IServiceProvider)wz);
					by.Source = ro;
					by.Path = "HoveredDropAreasHeight";
					Xamarin.Forms.BindingBase rp = ((global::Xamarin.Forms.Xaml.IMarkupExtension<Xamarin.Forms.BindingBase>)by).ProvideValue((global::System.IServiceProvider)null);
					ct.SetBinding(SolbeRia.XForms.SDK.Animations.Actions.SizeAndColorAction.FinalHeightProperty, rp);
					ci.Key = "animationDuration";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider xi = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type xk = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 rq;
					global::System.Object[] rr = new global::System.Object[(rq = parentValues.Length) + 3];
					global::System.Array.Copy(parentValues, 0, rr, 3, rq);
					rr[0] = ct;
					rr[1] = qb;
					rr[2] = qc;
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider xm = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(rr, (object)SolbeRia.XForms.SDK.Animations.AnimationBase.DurationProperty, (global::Xamarin.Forms.Internals.INameScope)qd);
					xi.Add(xk, (object)xm);
					xi.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), xm);
					global::System.Type xo = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver xp = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					xp.Add("", "http://xamarin.com/schemas/2014/forms");
					xp.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					xp.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					xp.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					xp.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					xp.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					xp.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					xi.Add(xo, (object)new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(xp, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					xi.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), (object)new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new global::Xamarin.Forms.Xaml.XmlLineInfo(140, 49)));
					object rt = ((global::Xamarin.Forms.Xaml.IMarkupExtension)ci).ProvideValue((global::System.IServiceProvider)xi);
					// Same rule as the deactivated action: the resource must unbox to int.
					ct.Duration = (int)rt;
					((global::Xamarin.Forms.BindableObject)qb).SetValue(SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects.DroppableEffect.ActivatedActionProperty, (object)ct);
					((global::Xamarin.Forms.Element)qb).Effects.Add((global::Xamarin.Forms.Effect)@do);
					// ShowDropAreas on the tree switches whether drop areas open at all.
					ft.Name = "this";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider xr = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type xt = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 ru;
					global::System.Object[] rv = new global::System.Object[(ru = parentValues.Length) + 4];
					global::System.Array.Copy(parentValues, 0, rv, 4, ru);
					rv[0] = id;
					rv[1] = pi;
					rv[2] = qb;
					rv[3] = qc;
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider xv = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(rv, (object)global::System.Reflection.RuntimeReflectionExtensions.GetRuntimeProperty(typeof(global::Xamarin.Forms.Xaml.BindingExtension), "Source"), (global::Xamarin.Forms.Internals.INameScope)qd);
					xr.Add(xt, (object)xv);
					xr.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), xv);
					global::System.Type xx = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver xy = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					xy.Add("", "http://xamarin.com/schemas/2014/forms");
					xy.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					xy.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					xy.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					xy.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					xy.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					xy.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					xr.Add(xx, (object)new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(xy, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					xr.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), (object)new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new global::Xamarin.Forms.Xaml.XmlLineInfo(147, 49)));
					object rx = ((global::Xamarin.Forms.Xaml.IMarkupExtension)ft).ProvideValue((global::System.IServiceProvider)xr);
					id.Source = rx;
					// This is the source of the behavior's Show flag.
					id.Path = "ShowDropAreas";
					Xamarin.Forms.BindingBase ry = ((global::Xamarin.Forms.Xaml.IMarkupExtension<Xamarin.Forms.BindingBase>)id).ProvideValue((global::System.IServiceProvider)null);
					((global::Xamarin.Forms.BindableObject)pi).SetBinding(DropAreaVisibilityBehavior.ShowProperty, ry);
					// The behavior animates the same frame as the effect's actions. Both may
					// change its height.
					@if.Name = "dropFrame";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider ya = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type yc = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 rz;
					global::System.Object[] sa = new global::System.Object[(rz = parentValues.Length) + 3];
					global::System.Array.Copy(parentValues, 0, sa, 3, rz);
					sa[0] = pi;
					sa[1] = qb;
					sa[2] = qc;
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider ye = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(sa, (object)DropAreaVisibilityBehavior.AnimationTargetProperty, (global::Xamarin.Forms.Internals.INameScope)qd);
					ya.Add(yc, (object)ye);
					ya.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), ye);
					global::System.Type yg = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver yh = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					yh.Add("", "http://xamarin.com/schemas/2014/forms");
					yh.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					yh.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					yh.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					yh.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					yh.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					yh.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					ya.Add(yg, (object)new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(yh, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					ya.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), (object)new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new global::Xamarin.Forms.Xaml.XmlLineInfo(148, 49)));
					object sc = ((global::Xamarin.Forms.Xaml.IMarkupExtension)@if).ProvideValue((global::System.IServiceProvider)ya);
					// The cast requires the named element to be a View. The Frame meets that.
					pi.AnimationTarget = (global::Xamarin.Forms.View)sc;
					@in.Name = "this";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider yj = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type yl = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 sd;
					global::System.Object[] se = new global::System.Object[(sd = parentValues.Length) + 4];
					global::System.Array.Copy(parentValues, 0, se, 4, sd);
					se[0] = @is;
					se[1] = pi;
					se[2] = qb;
					se[3] = qc;
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider yn = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(se, (object)global::System.Reflection.RuntimeReflectionExtensions.GetRuntimeProperty(typeof(global::Xamarin.Forms.Xaml.BindingExtension), "Source"), (global::Xamarin.Forms.Internals.INameScope)qd);
					yj.Add(yl, (object)yn);
					yj.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), yn);
					global::System.Type yp = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver yq = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					yq.Add("", "http://xamarin.com/schemas/2014/forms");
					yq.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					yq.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					yq.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					yq.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					yq.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					yq.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					yj.Add(yp, (object)new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(yq, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					yj.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), (object)new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new global::Xamarin.Forms.Xaml.XmlLineInfo(149, 49)));
					object sg = ((global::Xamarin.Forms.Xaml.IMarkupExtension)@in).ProvideValue((global::System.IServiceProvider)yj);
					@is.Source = sg;
					// The tree's DragContext reaches every node's behavior, so all drop areas
					// observe the same drag.
					@is.Path = "DragContext";
					Xamarin.Forms.BindingBase sh = ((global::Xamarin.Forms.Xaml.IMarkupExtension<Xamarin.Forms.BindingBase>)@is).ProvideValue((global::System.IServiceProvider)null);
					((global::Xamarin.Forms.BindableObject)pi).SetBinding(DropAreaVisibilityBehavior.DragContextProperty, sh);
					((global::Xamarin.Forms.BindableObject)pi).SetValue(DropAreaVisibilityBehavior.DropAtFirstProperty, (object)false);
					// The drop context is the node itself, the same object passed as the drop
					// command parameter.
					no.Path = ".";
					Xamarin.Forms.BindingBase si = ((global::Xamarin.Forms.Xaml.IMarkupExtension<Xamarin.Forms.BindingBase>)no).ProvideValue((global::System.IServiceProvider)null);
					((global::Xamarin.Forms.BindableObject)pi).SetBinding(DropAreaVisibilityBehavior.DropContextProperty, si);
					// The open height the behavior applies comes from the tree's DropAreasHeight.
					// This is the same value the deactivated action returns to.
					on.Name = "this";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider ys = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type yu = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 sj;
					global::System.Object[] sk = new global::System.Object[(sj = parentValues.Length) + 4];
					global::System.Array.Copy(parentValues, 0, sk, 4, sj);
					sk[0] = @or;
					sk[1] = pi;
					sk[2] = qb;
					sk[3] = qc;
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider yw = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(sk, (object)global::System.Reflection.RuntimeReflectionExtensions.GetRuntimeProperty(typeof(global::Xamarin.Forms.Xaml.BindingExtension), "Source"), (global::Xamarin.Forms.Internals.INameScope)qd);
					ys.Add(yu, (object)yw);
					ys.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), yw);
					global::System.Type yy = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver yz = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					yz.Add("", "http://xamarin.com/schemas/2014/forms");
					yz.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					yz.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					yz.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					yz.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					yz.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					yz.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					ys.Add(yy, (object)new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(yz, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					ys.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), (object)new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new global::Xamarin.Forms.Xaml.XmlLineInfo(152, 49)));
					object sm = ((global::Xamarin.Forms.Xaml.IMarkupExtension)on).ProvideValue((global::System.IServiceProvider)ys);
					@or.Source = sm;
					@or.Path = "DropAreasHeight";
					Xamarin.Forms.BindingBase sn = ((global::Xamarin.Forms.Xaml.IMarkupExtension<Xamarin.Forms.BindingBase>)@or).ProvideValue((global::System.IServiceProvider)null);
					((global::Xamarin.Forms.BindableObject)pi).SetBinding(DropAreaVisibilityBehavior.VisibleHeightRequestProperty, sn);
					((global::System.Collections.Generic.ICollection<global::Xamarin.Forms.Behavior>)(object)((global::Xamarin.Forms.BindableObject)qb).GetValue(global::Xamarin.Forms.VisualElement.BehaviorsProperty)).Add((global::Xamarin.Forms.Behavior)pi);
					// The frame's starting height also comes from DropAreasHeight. Before any
					// animation runs, the area therefore matches the resting size.
					pu.Name = "this";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider zb = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type zd = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 so;
					global::System.Object[] sp = new global::System.Object[(so = parentValues.Length) + 4];
					global::System.Array.Copy(parentValues, 0, sp, 4, so);
					sp[0] = pv;
					sp[1] = qa;
					sp[2] = qb;
					sp[3] = qc;
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider zf = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(sp, (object)global::System.Reflection.RuntimeReflectionExtensions.GetRuntimeProperty(typeof(global::Xamarin.Forms.Xaml.BindingExtension), "Source"), (global::Xamarin.Forms.Internals.INameScope)qd);
					zb.Add(zd, (object)zf);
					zb.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), zf);
					global::System.Type zh = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver zi = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					zi.Add("", "http://xamarin.com/schemas/2014/forms");
					zi.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					zi.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					zi.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					zi.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					zi.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					zi.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					zb.Add(zh, (object)new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(zi, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					zb.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), (object)new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new global::Xamarin.Forms.Xaml.XmlLineInfo(156, 45)));
					object sr = ((global::Xamarin.Forms.Xaml.IMarkupExtension)pu).ProvideValue((global::System.IServiceProvider)zb);
					pv.Source = sr;
					// The HeightRequest binding and the animations both write HeightRequest.
					// Whichever writes last decides the height shown.
					pv.Path = "DropAreasHeight";
					Xamarin.Forms.BindingBase ss = ((global::Xamarin.Forms.Xaml.IMarkupExtension<Xamarin.Forms.BindingBase>)pv).ProvideValue((global::System.IServiceProvider)null);
					((global::Xamarin.Forms.BindableObject)qa).SetBinding(global::Xamarin.Forms.VisualElement.HeightRequestProperty, ss);
					// The frame's look comes from a resource keyed "dropAreaStyle". The lookup
					// fails at load time if that key is missing.
					pw.Key = "dropAreaStyle";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider zk = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type zm = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 st;
					global::System.Object[] su = new global::System.Object[(st = parentValues.Length) + 3];
					global::System.Array.Copy(parentValues, 0, su, 3, st);
					su[0] = qa;
					su[1] = qb;
					su[2] = qc;
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider zo = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(su, (object)global::Xamarin.Forms.VisualElement.StyleProperty, (global::Xamarin.Forms.Internals.INameScope)qd);
					zk.Add(zm, (object)zo);
					zk.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), zo);
					global::System.Type zq = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver zr = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					zr.Add("", "http://xamarin.com/schemas/2014/forms");
					zr.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					zr.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					zr.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					zr.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					zr.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					zr.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					zk.Add(zq, (object)new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(zr, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					zk.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), (object)new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new global::Xamarin.Forms.Xaml.XmlLineInfo(157, 45)));
					object sw = ((global::Xamarin.Forms.Xaml.IMarkupExtension)pw).ProvideValue((global::System.IServiceProvider)zk);
					((global::Xamarin.Forms.NavigableElement)qa).Style = (global::Xamarin.Forms.Style)sw;
					// The chain here is five deep because the ContentView sits inside frame,
					// wrapper and root.
					px.Name = "this";
					global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider zt = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
					global::System.Type zv = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
					global::System.Int32 sx;
					global::System.Object[] sy = new global::System.Object[(sx = parentValues.Length) + 5];
					global::System.Array.Copy(parentValues, 0, sy, 5, sx);
					sy[0] = py;
					sy[1] = pz;
					sy[2] = qa;
					sy[3] = qb;
					sy[4] = qc;
					global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider zx = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(sy, (object)global::System.Reflection.RuntimeReflectionExtensions.GetRuntimeProperty(typeof(global::Xamarin.Forms.Xaml.BindingExtension), "Source"), (global::Xamarin.Forms.Internals.INameScope)qd);
					zt.Add(zv, (object)zx);
					zt.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), zx);
					global::System.Type zz = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
					global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver aaa = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
					aaa.Add("", "http://xamarin.com/schemas/2014/forms");
					aaa.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
					aaa.Add("effect", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects");
					aaa.Add("controls", "clr-namespace:SolbeRia.XForms.SDK.Controls");
					aaa.Add("treeview", "clr-namespace:SolbeRia.XForms.SDK.Controls.TreeView");
					aaa.Add("draganddrop", "clr-namespace:SolbeRia.XForms.SDK.Controls.DragAndDrop");
					aaa.Add("actions", "clr-namespace:SolbeRia.XForms.SDK.Animations.Actions");
					zt.Add(zz, (object)new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(aaa, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(global::SolbeRia.XForms.SDK.Controls.TreeView.TreeView.ChildNodeTemplate.Loader)).Assembly));
					zt.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), (object)new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new global::Xamarin.Forms.Xaml.XmlLineInfo(159, 49)));
					object ta = ((global::Xamarin.Forms.Xaml.IMarkupExtension)px).ProvideValue((global::System.IServiceProvider)zt);
					py.Source = ta;
					// The tree's DropZoneTemplate decides what is drawn inside each drop area. If
					// it is null, the ContentView shows nothing.
					py.Path = "DropZoneTemplate";
					Xamarin.Forms.BindingBase tb = ((global::Xamarin.Forms.Xaml.IMarkupExtension<Xamarin.Forms.BindingBase>)py).ProvideValue((global::System.IServiceProvider)null);
					((global::Xamarin.Forms.BindableObject)pz).SetBinding(global::Xamarin.Forms.TemplatedView.ControlTemplateProperty, tb);
					((global::Xamarin.Forms.BindableObject)qa).SetValue(global::Xamarin.Forms.ContentView.ContentProperty, (object)pz);
					((global::Xamarin.Forms.BindableObject)qb).SetValue(global::Xamarin.Forms.ContentView.ContentProperty, (object)qa);
					((global::Xamarin.Forms.Layout<global::Xamarin.Forms.View>)qc).Children.Add((global::Xamarin.Forms.View)qb);
					// The root is returned with the name scope already attached. Bindings that use
					// a relative source resolve once the root joins the tree's visual tree.
					return qc;
				}
			}
		}
	}
}
#pragma warning restore
