/*
 * Builds in code the visual content of two data templates for the export options popup: an option
 * item shown as a selectable frame around a label, and a list of forms whose items each show the
 * popup's column options. Each LoadDataTemplate call creates a new element tree, so every item
 * gets its own controls. The form list passes its root popup and a chain of parent objects down to
 * the nested item template, which must receive them before its content is built.
 */
using BatMobile.Site.Audit.Elements.Export.Options;
using SolbeRia.XForms.SDK.Controls.Popups;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Audit.Elements
{
    public partial class AuditElementsExportOptionsPopup : TemplatedPopupPage
    {
        private sealed partial class ExportOptionItemTemplate
        {
            internal object LoadDataTemplate()
            {
                var frame = new Frame
                {
                    Padding = new Thickness(10),
                    Margin = new Thickness(2),
                    CornerRadius = 5f
                };

                // While the bound item's IsSelected matches "True", the frame's background becomes
                // the "AppColor" application resource. When it stops matching, the setter is
                // undone. The resource is read once, when each item's content is built.
                var frameSelectedTrigger = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "True"
                };
                frameSelectedTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = Application.Current.Resources["AppColor"]
                });
                frame.Triggers.Add(frameSelectedTrigger);

                var label = new Label();
                label.SetBinding(Label.TextProperty, "ValueToDisplay");
                label.MaxLines = 1;
                label.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                label.TextColor = Color.Gray;
                label.HorizontalTextAlignment = TextAlignment.Center;

                // The label's own trigger reads the same IsSelected value and turns the gray text
                // white, so it stays readable on the colored selected frame.
                var labelSelectedTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "True"
                };
                labelSelectedTrigger.Setters.Add(new Setter
                {
                    Property = Label.TextColorProperty,
                    Value = Color.White
                });
                label.Triggers.Add(labelSelectedTrigger);

                frame.Content = label;
                return frame;
            }
        }

        private sealed partial class FormListTemplate
        {
            internal object[] parentValues;
            internal AuditElementsExportOptionsPopup root;

            internal object LoadDataTemplate()
            {
                var itemTemplate = new DataTemplate();
                var collectionView = new CollectionView();
                collectionView.SetBinding(ItemsView.ItemsSourceProperty, "Forms");
                collectionView.BackgroundColor = Color.Transparent;
                collectionView.SelectionMode = SelectionMode.None;
                collectionView.VerticalScrollBarVisibility = ScrollBarVisibility.Never;

                // The nested template gets a new array with the item template and this collection
                // view first, followed by the parent values received here, so parentValues must be
                // set before this runs. Root is passed on unchanged.
                var formItemTemplate = new FormItemTemplate
                {
                    parentValues = new object[] { itemTemplate, collectionView }.Concat(parentValues).ToArray(),
                    root = root
                };
                ((IDataTemplate)itemTemplate).LoadTemplate = formItemTemplate.LoadDataTemplate;
                // Each form in the bound Forms list renders through the item template wired above,
                // and with SelectionMode.None the list tracks no selection.
                collectionView.ItemTemplate = itemTemplate;
                return collectionView;
            }

            internal sealed partial class FormItemTemplate
            {
                internal object[] parentValues;
                internal AuditElementsExportOptionsPopup root;

                /// <summary>
                /// Each form of the list shows its column options, as the column options template builds them.
                /// </summary>
                internal object LoadDataTemplate() => root.CreateColumnOptionsTemplate().CreateContent();
            }
        }
    }
}
