/*
 * Builds the compiled XAML page, then hands thisFile.Initialize an async callback that themes the
 * tree view and queries list data for the key in CompteRenduData.Key.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.CompteRendu.Views.TreeView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotesMinuteTreePage
    {
        public NotesMinuteTreePage()
        {
            // This has to run first, because it creates the named treeView element that the
            // callback themes.
            InitializeComponent();

            thisFile.Initialize(async () =>
            {
                CurrentThemeColors.TreeViewGeneral(treeView);
                var triservice = new CrListDataService();
                var listeNote = await triservice.GetAllDataByCr(App.AppDb, CompteRenduData.Key);
            });
        }
    }
}
