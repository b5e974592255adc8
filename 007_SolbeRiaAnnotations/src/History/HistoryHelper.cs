using System.Collections.Generic;
using System.Linq;
using SolbeRia.Annotations.Tools;

namespace SolbeRia.Annotations.History
{
    /// <summary>
    /// The undo stack, with the snapshots of the change in progress (a drag, a text edit, a
    /// style edit), which become undo steps only once confirmed.
    /// </summary>
    public class HistoryHelper : List<AnnotationHistory>
    {
        private MatrixChangeHistory _currentMatrixChange;
        private PathTextChangeHistory _currentPathChange;
        private StyleChangeHistory _currentStyleChange;

        public AnnotationHistory PopLast()
        {
            AnnotationHistory last = this.Last();
            RemoveAt(Count - 1);
            return last;
        }

        public MatrixChangeHistory GetCurrentMatrixChange() => _currentMatrixChange;

        public void SetCurrentMatrixChange(MatrixChangeHistory change) => _currentMatrixChange = change;

        public void ConfirmCurrentMatrixChange()
        {
            Add(_currentMatrixChange);
            _currentMatrixChange = null;
        }

        public void SetCurrentPathChange(PathTextChangeHistory change) => _currentPathChange = change;

        public void ConfirmCurrentPathChange()
        {
            if (_currentPathChange != null)
            {
                Add(_currentPathChange);
                _currentPathChange = null;
            }
        }

        public void SetCurrentStyleChange(StyleChangeHistory change) => _currentStyleChange = change;

        /// <summary>
        /// Adds the style snapshot as an undo step if the path's style changed since.
        /// </summary>
        public void ConfirmCurrentStyleChange(SKPathContainer path)
        {
            if (_currentStyleChange != null && path != null && _currentStyleChange.HasChanged(path))
            {
                Add(_currentStyleChange);
            }
            _currentStyleChange = null;
        }
    }
}
