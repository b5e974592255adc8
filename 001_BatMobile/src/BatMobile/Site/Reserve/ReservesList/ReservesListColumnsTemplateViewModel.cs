/*
 * Manages the ordered set of list columns and the grid column definitions that give them their
 * widths. Columns are loaded either into the displayed Columns collection or into a temporary
 * list, and each bulk operation uses Columns when it has items and otherwise falls back to the
 * temporary list. The saved column layout is loaded by LoadAsync, and SetColumnIsVisible later
 * writes the visible column IDs back to it. Hiding a column also clears that column's filter
 * through the supplied reset callback.
 */
using BatMobile.Site.Reserve.Forms.Values;
using BatMobile.Skeleton.Save;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.Referentiel;
using SolbeRia.Forms.Core.Fields.Custom;

namespace BatMobile.Site.Reserve.ReservesList
{
    public class ReservesListColumnsTemplateViewModel : ObservableObject
    {
        /// <summary>
        /// Called with a column ID when that column is hidden, so that no filter stays active on a
        /// column the user can no longer see.
        /// </summary>
        private readonly Action<string> _resetFilterFromChoice;
        private SerializedListColumns _serializedColumnsTemplate;

        /// <summary>
        /// Temporary column list that bulk operations use whenever Columns is empty.
        /// </summary>
        private List<ReservesListColumnViewModel> _columns;

        public ObservableCollectionExtended<ReservesListColumnViewModel> Columns { get; set; }

        public ColumnDefinitionCollection ColumnsDefinitions { get; set; }

        public ReservesListColumnViewModel StateColumnViewModel { get; set; }

        private string _searchingWord;
        public string SearchingWord
        {
            get => _searchingWord;
            set
            {
                _searchingWord = value;
                OnPropertyChanged(nameof(SearchingWord));
            }
        }

        public ReservesListColumnsTemplateViewModel(Action<string> resetFilterFunc, Action<string> sortAction, ReservesListViewModelBase listViewModel)
        {
            _resetFilterFromChoice = resetFilterFunc;
            var templateTask = ReferentielHelper.Instance.ReserveFormTemplates.GetCurrentFormTemplateAsync();

            _columns = new List<ReservesListColumnViewModel>();
            Columns =new ObservableCollectionExtended<ReservesListColumnViewModel>();

            //A noter: ici on ajoute une valeur arbitraire d'ID
            StateColumnViewModel = new ReservesListColumnViewModel(this, new CustomField { Id = "EtatListId" , IsEnabled = true, Label = null}, sortAction, listViewModel, canBeHidden: true);

            ColumnsDefinitions = new ColumnDefinitionCollection();
        }

        private bool AnyColumnVisible()
        {
            return Columns.Any(c => c.IsVisible);
        }

        
        public List<ReservesListColumnViewModel> GetAllColumns()
        {
            // The state column is not part of Columns; it is added at the end of a new list on
            // every call.
            return Columns.Append(StateColumnViewModel).ToList();
        }

        public async Task LoadAsync()
        {
            // This must complete before SetColumnIsVisible runs, because that method writes to the
            // loaded object.
            _serializedColumnsTemplate = await LazySerialization.GetOrCreateAsync<SerializedListColumns>(SerializedListColumns.ID);
        }

        public void SetColumnIsVisible(ReservesListColumnViewModel columnViewModel)
        {
            // Guards the index; if the definitions have not been built yet, the call does nothing,
            // including the filter reset and the save.
            if (ColumnsDefinitions != null && ColumnsDefinitions.Count > columnViewModel.Index)
            {
                ColumnsDefinitions.ElementAt(columnViewModel.Index).Width = columnViewModel.CurrentColumnDefinition;

                //si la colonne ne doit plus être visible
                if (!columnViewModel.IsVisible)
                {
                    //on supprime tout filtre sur la colonne
                    _resetFilterFromChoice(columnViewModel.ColumnID);
                }

                // Saves the IDs of every visible column, in the order of Columns, not only the
                // column that changed.
                _serializedColumnsTemplate.SetColumns(Columns.Where(c => c.IsVisible).Select(co => co.ColumnID).ToList());

            }
        }
        
        public void SetVisibleColumns(IEnumerable<string> fields)
        {
            var columns = Columns.Any()? Columns.ToList() : _columns;

            foreach (var col in columns)
            {
                // A column that cannot be hidden is always shown, even if its ID is not in the
                // list.
                col.InitIsVisible(fields.Contains(col.ColumnID) || !col.CanBeHidden);
            }
        }

        public void UpdateColumnsDefinitions()
        {
            // Rebuilt from scratch with one definition per column in order, so definition i
            // belongs to the column at position i.
            ColumnsDefinitions.Clear();
            var columns = Columns.Any()? Columns.ToList() : _columns;
            foreach (var col in columns)
            {
                ColumnsDefinitions.Add(new ColumnDefinition { Width = col.CurrentColumnDefinition });
            }
        }

        public void UpdateColumnsWithTemplateSize(TemplateSize size)
        {
            int iSize = (int) size;
            var columns = Columns.Any()? Columns.ToList() : _columns;

            foreach (var col in columns)
            {
                // The first columns up to the size's integer value stay visible and the rest are
                // hidden; for example, a size that casts to 2 with three columns shows the first
                // two and hides the third.
                col.InitIsVisible(iSize > 0);
                iSize--;
            }

            UpdateColumnsDefinitions();
        }

        public void LoadColumns(IEnumerable<ReservesListColumnViewModel> columns)
        {
            Columns.Clear();
            Columns.AddRange(columns);
        }   
        
        public void LoadTempColumns(IEnumerable<ReservesListColumnViewModel> columns)
        {
            _columns.Clear();
            _columns.AddRange(columns);
        }   

        public void Unload()
        {
            // Both lists are unloaded so that every column detaches its filter handler.
            foreach (var column in _columns)
            {
                column.Unload();
            }
            foreach (var column in Columns)
            {
                column.Unload();
            }
        }
    }
}
