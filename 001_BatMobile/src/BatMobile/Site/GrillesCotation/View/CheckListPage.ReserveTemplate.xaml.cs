/*
 * Builds the visual item for one reserve inside a check-list data template: a drag-capable button
 * whose content is a PastilleVisualTemplate. LoadDataTemplate configures the button and wires its
 * bindings. The page object and a multi-value converter are found by walking the enclosing
 * template's parentValues with the two lookup helpers, and resource lookup falls back to
 * application resources. parentValues must be assigned before LoadDataTemplate is called.
 */
using BatMobile.Site.Reserve.Item;
using SolbeRia.XForms.SDK.Controls.DragAndDrop;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ContentButton = SolbeRia.XForms.SDK.Controls.Buttons.ContentButton;
using ExtendedButton = BatMobile.SDK.Controls.Buttons.ExtendedButton;

namespace BatMobile.Site.GrillesCotation.View
{
    public partial class CheckListPage : ContentView
    {
        private sealed partial class PointControleTemplate
        {
            internal sealed partial class ReserveTemplate
            {
                /// <summary>
                /// Searched in array order by both helpers, so earlier entries take precedence; a
                /// null array makes the foreach loops throw.
                /// </summary>
                internal object[] parentValues;
                internal CheckListPage root;

                internal object LoadDataTemplate()
                {
                    var draggable = new ExtendedButton();
                    var nameScope = new NameScope();
                    // The button gets its own name scope, so the "draggable" name registered next
                    // is held in that scope.
                    NameScope.SetNameScope(draggable, nameScope);
                    ((INameScope)nameScope).RegisterName("draggable", draggable);
                    // A StyleId that is already set is kept; only a null one receives the name.
                    if (draggable.StyleId == null)
                    {
                        draggable.StyleId = "draggable";
                    }

                    draggable.SetValue(ExtendedButton.DragModeProperty, BatMobile.SDK.Controls.Buttons.DragMode.Simple);
                    draggable.SetValue(ExtendedButton.LongPressPositioningEnabledProperty, false);

                    // The element found here is the explicit source for the command and
                    // edition-flag bindings below.
                    object page = FindByNameInParents("Page");

                    draggable.SetBinding(ContentButton.CommandProperty,
                        new Binding("BindingContext.OpenReserveInFormCommand", BindingMode.OneTime, source: page));
                    // The path "." binds the button's own BindingContext, so the tapped item
                    // itself is passed to the page command.
                    draggable.SetBinding(ContentButton.CommandParameterProperty, new Binding("."));
                    // No source is given, so SelectCommand is read from the item's BindingContext
                    // rather than from the page.
                    draggable.SetBinding(ExtendedButton.LongPressConfirmedCommandProperty,
                        new Binding("SelectCommand", BindingMode.OneTime));
                    draggable.SetBinding(ExtendedButton.LongPressConfirmedCommandParameterProperty, new Binding("."));

                    draggable.SetValue(ContentButton.ClickedTextColorProperty, Color.White);
                    draggable.VerticalOptions = LayoutOptions.Center;
                    draggable.HorizontalOptions = LayoutOptions.Center;
                    draggable.SetValue(ContentButton.ClickedOpacityProperty, 0.2);

                    // IsDraggable combines the page's IsEditionEnabled and the item's IsEditable
                    // through the converter stored under this key.
                    var isDraggableBinding = new MultiBinding
                    {
                        Converter = (IMultiValueConverter)FindResourceInParents("allTrueMultiConverter")
                    };
                    isDraggableBinding.Bindings.Add(new Binding("BindingContext.IsEditionEnabled", source: page));
                    isDraggableBinding.Bindings.Add(new Binding("IsEditable"));
                    draggable.SetBinding(ExtendedButton.IsDraggableProperty, isDraggableBinding);

                    draggable.SetValue(ContentView.ContentProperty, new PastilleVisualTemplate());
                    return draggable;
                }

                private object FindByNameInParents(string name)
                {
                    // The first parent whose name scope resolves the name wins; non-bindable
                    // entries and scopes without the name are skipped.
                    foreach (object parent in parentValues)
                    {
                        if (parent is BindableObject bindable)
                        {
                            INameScope scope = NameScope.GetNameScope(bindable);
                            object found = scope?.FindByName(name);
                            if (found != null)
                            {
                                return found;
                            }
                        }
                    }
                    return null;
                }

                private object FindResourceInParents(string key)
                {
                    foreach (object parent in parentValues)
                    {
                        if (parent is VisualElement element
                            && element.Resources != null
                            && element.Resources.TryGetValue(key, out object value))
                        {
                            return value;
                        }
                    }
                    // Application resources are the last fallback; with no match null is returned,
                    // and the cast in LoadDataTemplate lets it through as a null converter.
                    if (Application.Current?.Resources != null
                        && Application.Current.Resources.TryGetValue(key, out object appValue))
                    {
                        return appValue;
                    }
                    return null;
                }
            }
        }
    }
}
