/*
 * Describes the columns of a data list grid. Each column carries its grid ColumnDefinition,
 * visibility, sort state, background and search word, and raises property-change notifications so
 * bound views refresh. Hiding a column swaps in a zero-width definition and fires
 * CurrentColumnDefinitionChanged. Subclasses decide how a row context becomes display text and
 * sort keys. A multi-value converter hands a column and a row context to that text method, and a
 * template selector picks a cell template from the column's concrete type.
 */
using Humanizer;
using MoreLinq;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls.DataList
{
    /// <summary>
    /// Pairs a column with a position index given by the caller; nothing here checks or derives the
    /// index.
    /// </summary>
    public class InternalDataListColumn
    {
        public int Index { get; set; }

        public DataListColumn Column { get; set; }

        public InternalDataListColumn(DataListColumn column, int index)
        {
            Index = index;
            Column = column;
        }
    }
    public abstract class DataListColumn : ObservableObject
    {
        public DataListColumn(string id, string title, ColumnDefinition definition, Action<DataListColumn, object> action = null, bool canSort = true, bool canBeHidden = true)
        {
            Id = id;
            Title = title;
            Definition = definition;
            CanSort = canSort;
            CanBeHidden = canBeHidden;
            Action = action;
            // The lambda reads Action when the command executes, not when it is built. Assigning
            // Action later still takes effect, and a null Action makes execution do nothing. The
            // column itself is passed along with the bound row context.
            Command = new Command<object>((context) =>
            {
                Action?.Invoke(this, context);
            });

        }

        public string Id { get; set; }

        public string Title { get; set; }

        public ColumnDefinition Definition { get; set; }

        private bool _isVisible = true;

        public event EventHandler CurrentColumnDefinitionChanged;

        /// <summary>
        /// A new instance is built on each access. Width 0 collapses the column while it keeps its
        /// place in the grid.
        /// </summary>
        private static ColumnDefinition DefaultHiddenColumnDefinition =>
            new ColumnDefinition()
            {
                Width = new GridLength(0),
            };

        /// <summary>
        /// Layout should bind to this rather than Definition, so that hiding a column takes effect
        /// without losing its configured width.
        /// </summary>
        public ColumnDefinition CurrentDefinition => IsVisible ? Definition : DefaultHiddenColumnDefinition;

        public bool CanSort { get; set; }

        public bool CanBeHidden { get; set; }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                // A column that cannot be hidden is forced visible. For example, with CanBeHidden
                // false, setting false gives newVal true, so an already visible column stays
                // visible and raises nothing.
                bool newVal = value || !CanBeHidden;
                // Notifications and the event fire only on a real change, so setting the same
                // value again triggers no relayout.
                bool raiseEvent = _isVisible != newVal;
                _isVisible = newVal;
                if (raiseEvent)
                {
                    OnPropertyChanged(nameof(IsVisible));
                    // CurrentDefinition is derived from IsVisible, so bindings to it must be told
                    // as well.
                    OnPropertyChanged(nameof(CurrentDefinition));
                    CurrentColumnDefinitionChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private Color _background = Color.Transparent;

        private DataListColumnSortState _sortState;

        public DataListColumnSortState SortState
        {
            get => _sortState;
            set
            {
                // Unlike IsVisible, this setter notifies even when the value is unchanged.
                _sortState = value;
                OnPropertyChanged(nameof(SortState));
            }
        }

        public Color Background
        {
            get => _background;
            set
            {
                _background = value;
                OnPropertyChanged(nameof(Background));
            }
        }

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

        public Command<object> Command { get; private set; }

        public Action<DataListColumn, object> Action { get; set; }

        public abstract string GetValueToString(object context);

        public abstract object GetValueToSort(object context);

        public abstract object GetValueToSortThenBy(object context);
    }

    public class CommandDataListColumn : DataListColumn
    {
        public string CommandIcon { get; set; }

        /// <summary>
        /// Command columns have an empty id and title. Passing false for canBeHidden means the
        /// IsVisible setter can never hide them, and they are not sortable.
        /// </summary>
        public CommandDataListColumn(Action<DataListColumn, object> command, string commandIcon, ColumnDefinition definition) :
            base(string.Empty, string.Empty, definition, command, false, false)
        {
            CommandIcon = commandIcon;
        }

        /// <summary>
        /// Every row yields the same empty string, so these columns have no distinguishing text or
        /// sort key.
        /// </summary>
        public override string GetValueToString(object context) => string.Empty;

        public override object GetValueToSort(object context) => string.Empty;

        public override object GetValueToSortThenBy(object context) => string.Empty;
    }

    public class ViewDataListColumn : DataListColumn
    {
        public virtual View Template { get; set; }

        public ViewDataListColumn(string id, string title, ColumnDefinition definition, Action<DataListColumn, object> action = null, bool canSort = true, bool canBeHidden = true) :
            base(id, title, definition, action, canSort, canBeHidden)
        {
        }

        public override string GetValueToString(object context) => string.Empty;

        public override object GetValueToSort(object context) => string.Empty;

        public override object GetValueToSortThenBy(object context) => string.Empty;
    }

    public class TaskDataListColumn : DataListColumn
    {
        /// <summary>
        /// Takes the row context and produces the column text asynchronously. The synchronous text
        /// and sort accessors of this class return empty strings.
        /// </summary>
        public Func<object, Task<string>> TaskGetter { get; }

        public TaskDataListColumn(string id, string title, ColumnDefinition columnDefinition, Func<object, Task<string>> taskGetter, Action<DataListColumn, object> action = null, bool canSort = true, bool canBeHidden = true) : base(id, title, columnDefinition, action, canSort, canBeHidden)
        {
            TaskGetter = taskGetter;
        }

        public override string GetValueToString(object context) => string.Empty;

        public override object GetValueToSort(object context) => string.Empty;

        public override object GetValueToSortThenBy(object context) => string.Empty;
    }

    public class DataListColumnAlternativeContextConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[0] must be the column and values[1] the row context. With fewer than two
            // values, a first value that is not a column, or a null context (null fails the `is
            // object` test), the result is null.
            if (values.Count() >= 2)
            {
                if (values.First() is DataListColumn column)
                {
                    if (values.ElementAt(1) is object context)
                    {
                        return column.GetValueToString(context);
                    }
                }
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Only one-way binding is supported.
            throw new NotImplementedException();
        }
    }

    public class DataListColumnTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultTemplate { get; set; }

        public DataTemplate CommandTemplate { get; set; }

        public DataTemplate ViewTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Matching is on the runtime type, so subclasses of CommandDataListColumn or
            // ViewDataListColumn also get those templates. TaskDataListColumn and any other column
            // get DefaultTemplate.
            switch (((item as ContextualInternalColumn).InternalColumn.Column))
            {
                case CommandDataListColumn _:
                    return CommandTemplate;

                case ViewDataListColumn _:
                    return ViewTemplate;

                default:
                    return DefaultTemplate;
            }
        }
    }
}
