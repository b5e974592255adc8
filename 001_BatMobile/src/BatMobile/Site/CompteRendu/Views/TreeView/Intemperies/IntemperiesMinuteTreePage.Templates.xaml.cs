/*
 * Builds the DataTemplates that give each kind of tree node on this page its body view. The four
 * kinds are free-text minute entries, a weather group header with a child count, single weather
 * entries, and the narrow drop zone where an entry can be placed. Each template wraps a factory
 * lambda, so every node gets its own fresh view. Bindings whose source is the page read the page's
 * BindingContext, while bindings without a source resolve against the node's own context and its
 * Data.
 */
using BatMobile.Site.CompteRendu.Views.TreeView.Elements;
using BatMobile.Skeleton.Framework;
using SolbeRia.XForms.SDK.Controls.DragAndDrop;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolbeRia.XForms.SDK.Controls.TreeView;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Intemperies
{
    public partial class IntemperiesMinuteTreePage : PageSkeleton
    {
        /// <summary>
        /// Corps du noeud correspondant à la saisie libre
        /// </summary>
        /// <returns></returns>
        private DataTemplate MinuteTextEditionTemplate()
        {
            return new DataTemplate(
                () =>
                {
                    var view = new MinuteIntemperieView();

                    // Click and long click go to commands on the page's view model rather than on
                    // the node, because the binding source is the page itself. The command
                    // parameter comes from the node's Data, so the view model receives the tapped
                    // item.
                    view.SetBinding(DraggableView.ClickCommandProperty,
                                    new Binding(path: "BindingContext.EditNoteCommand",
                                                source: this));
                    view.SetBinding(DraggableView.ClickCommandParameterProperty,
                                    new Binding(path: "Data"));

                    view.SetBinding(DraggableView.LongClickCommandProperty,
                                    new Binding(path: "BindingContext.OpenSelectionModeCommand",
                                                source: this));
                    view.SetBinding(DraggableView.LongClickCommandParameterProperty,
                                    new Binding(path: "Data"));
                    // Selection mode is page-wide state, so every free-text entry view follows the
                    // same flag from the page's BindingContext.
                    view.SetBinding(MinuteIntemperieView.IsInSelectionModeProperty,
                                    new Binding(path: "BindingContext.IsInSelectionMode",
                                                source: this));

                    return view;
                });
        }

        /// <summary>
        /// Corps du noeud représentant les Intempéries du groupe
        /// </summary>
        /// <returns></returns>
        private DataTemplate MinuteIntemperiesGroupTemplate()
        {
            return new DataTemplate(
                () =>
                {
                    var countLabel = new Label
                    {
                        Margin      = new Thickness(left: 10, top: 0, right: 0, bottom: 0)
                    };
                    // No source is given here, so the text comes from Data.ChildrenCountInfo of
                    // the node bound to this view.
                    countLabel.SetBinding(Label.TextProperty, new Binding("Data.ChildrenCountInfo"));

                    var view = new StackLayout
                    {
                        Spacing = 2,
                        Children =
                        {
                            new MinuteElementTitleView(),
                            countLabel
                        }
                    };

                    return view;
                });
        }

        /// <summary>
        /// Corps du noeud Intempérie
        /// </summary>
        /// <returns></returns>
        private DataTemplate MinuteIntemperiesTemplate()
        {
            return new DataTemplate(
                () =>
                {
                    // Unlike the free-text template, this view gets no click, long-click or
                    // selection-mode bindings, so it only displays its node.
                    var view = new MinuteIntemperieView();

                    return view;
                });
        }

        /// <summary>
        /// Zone de positionnement d'une Intempérie dans le document final
        /// </summary>
        private DataTemplate AddMinuteTemplate()
        {
            return new DataTemplate(
                () =>
                {
                    // EMPLACEMENT POUR AJOUTER UNE Intempérie DANS LE DOCUMENT
                    var viewDefine = new ContentView
                    {
                        VerticalOptions         = LayoutOptions.Fill,
                        HorizontalOptions       = LayoutOptions.Start,

                        WidthRequest            = 10
                    };

                    // The 10-unit-wide strip takes its color from the page's DropZoneColor. OneWay
                    // means a color set on the view is never pushed back to the view model.
                    viewDefine.SetBinding(targetProperty: ContentView.BackgroundColorProperty,
                                          binding: new Binding(path: "BindingContext.DropZoneColor",
                                                               source: this)
                                          {
                                              Mode = BindingMode.OneWay
                                          });

                    return viewDefine;
                });
        }
    }
}
