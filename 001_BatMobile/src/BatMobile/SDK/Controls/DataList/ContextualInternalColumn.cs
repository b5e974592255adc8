/*
 * Wraps one data-list column together with a row's context object and exposes its display text as
 * Value. For a task column with no immediate value, the first read of Value starts an asynchronous
 * load and caches the result. Change notifications for Value then make bound readers re-read the
 * cached text. ResetContext lets a row be reused with another context.
 */
using System;
using System.Threading.Tasks;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.SDK.Controls.DataList
{
    public class ContextualInternalColumn : ObservableObject
    {
        #region Private
        private object _context;
        /// <summary>
        /// Cached task result, where an empty string counts as not yet loaded.
        /// </summary>
        private string _computedValue;
        private bool _taskInProgress;
        #endregion

        #region Public

        public object Context {
            get => _context;
            // Value depends on Context, so both notifications are raised.
            set {
                _context = value;
                OnPropertyChanged("Context");
                OnPropertyChanged("Value");
            }
        }

        public bool TaskInProgress {
            get => _taskInProgress;
            set {
                _taskInProgress = value;
                OnPropertyChanged("TaskInProgress");
            }
        }

        public InternalDataListColumn InternalColumn { get; set; }
        public string Value {
            get {
                // A task column's synchronous value wins; otherwise the cache is returned and a
                // load starts only if the cache is empty, no load runs and the column is visible.
                // The first read returns "" and a later Value notification delivers the result.
                var taskDLC = InternalColumn.Column as TaskDataListColumn;
                if (taskDLC != null) {
                    var value = InternalColumn.Column.GetValueToString(Context);
                    if (!string.IsNullOrEmpty(value)) {
                        return value;
                    }
                    if (string.IsNullOrEmpty(_computedValue) && !TaskInProgress && InternalColumn.Column.IsVisible) {
                        // Not awaited, so the getter stays synchronous.
                        ExecuteTaskAsync();
                    }
                    return _computedValue;
                } else {
                    return InternalColumn.Column.GetValueToString(Context);
                }
            }
        }
        #endregion
        public ContextualInternalColumn(object context, InternalDataListColumn internalColumn)
        {
            _computedValue = string.Empty;
            _taskInProgress = false;
            Context = context;
            InternalColumn = internalColumn;

            // Lets a column that becomes visible re-raise Value, starting loads deferred while it
            // was hidden.
            InternalColumn.Column.PropertyChanged += Column_PropertyChanged;
        }

        private void Column_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "IsVisible")
            {
                var column = sender as DataListColumn;
                if (column != null && InternalColumn.Column is TaskDataListColumn && column.IsVisible) {
                    OnPropertyChanged("Value");
                }
            }
        }

        private async Task ExecuteTaskAsync()
        {
            var column = InternalColumn.Column;
            var taskDLC = column as TaskDataListColumn;
            if (taskDLC != null && Context != null)
            {
                var requestedContext = Context;
                TaskInProgress = true;
                // The context is captured before the await; a result for a context replaced by
                // ResetContext during the load is dropped and a load for the new context follows.
                var result = await taskDLC.TaskGetter(requestedContext);
                // The result belongs to a replaced context, so it is discarded.
                if (!ReferenceEquals(requestedContext, Context))
                {
                    TaskInProgress = false;
                    OnPropertyChanged("Value");
                    return;
                }
                _computedValue = result;
                OnPropertyChanged("Value");
                TaskInProgress = false;
            }
        }

        public void ResetContext(object newContext)
        {
            // The cache is cleared before Context is set, so the Value notification from the
            // setter leads to a fresh load rather than showing the old row's result.
            _computedValue = string.Empty;
            Context = newContext;
        }
    }
}
