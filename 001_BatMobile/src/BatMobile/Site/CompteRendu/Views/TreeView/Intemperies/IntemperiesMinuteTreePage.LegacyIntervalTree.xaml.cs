/*
 * Sets up this page's tree: links the tree view to the page, adds the main options, then calls
 * interval insertion from 30 to 2130 in steps of 100 under an expanded label item, and shows the
 * validation popup on each item tap.
 */
using SolbeRia.XForms.SDK.Controls.TreeView;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Intemperies {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IntemperiesMinuteTreePage {
        public IntemperiesMinuteTreePage()
        {
            InitializeComponent();

            treeView.PageView = this;

            treeView.PageView.PageSkeleton = this.thisFile;

            var mainOptions = GetMainOption();
            
            treeView.AddChildren(null, mainOptions);

            // The default value strips hyphens and trims the title, so "- 130" gives 130; any
            // other non-digit text makes int.Parse throw.
            treeView.IntervalInsertElements(
                minNum: 30, 
                maxNum: 2130,
                incrementVal: 100,
                parent: new LabelItem()
                    {
                        IsExpanded = true, 
                        ChildrenReq = x => GetMainOption()
                    },
                defaultSelectedVal: x => int.Parse(x.Title.Replace("-", "").Trim()));

            treeView.OnItemTappedHandler += (sender, item) => {
                treeView.OnShowValidationPopup();
            };

            treeView.OnValidateHandler += (sender, selectedItems) => {
            };
        }
        
    }
}
