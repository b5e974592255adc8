/*
 * Keeps a last-in, first-out record of measure element states and hands them to an undo callback
 * given at construction. UndoAction pops the latest state for the callback, while UndoAll passes
 * the oldest one and then empties the record. States are stored as pushed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolbeRia.XForms.PdfViewer;
using SkiaSharp;

namespace BatMobile.Site.Plan.Mesure
{
    public class MeasureEditionHistory
    {
        # region Fields

        private Stack<MeasureElementViewModelBase> _historyStack;
        private Action<MeasureElementViewModelBase> _undoAction;

        # endregion

        # region Properties

        public bool IsEmpty => !_historyStack.Any();

        # endregion

        # region Constructors

        public MeasureEditionHistory(Action<MeasureElementViewModelBase> action)
        {
            _historyStack = new Stack<MeasureElementViewModelBase>();
            _undoAction = action;
        }

        # endregion

        # region Methods

        public void StackState(MeasureElementViewModelBase state)
        {
            _historyStack.Push(state);
        }

        public void StackStates(IEnumerable<MeasureElementViewModelBase> states)
        {
            foreach (var state in states)
                _historyStack.Push(state);
        }

        /// <summary>
        /// Stack&lt;T&gt;.CopyTo writes in pop order, so the most recent state is first in the
        /// array.
        /// </summary>
        public MeasureElementViewModelBase[] CopyStates()
        {
            MeasureElementViewModelBase[] result = new MeasureElementViewModelBase[_historyStack.Count];
            _historyStack.CopyTo(result, 0);
            return result;
        }

        public void UndoAction()
        {
            if (!IsEmpty)
                _undoAction.Invoke(_historyStack.Pop());
        }

        /// <summary>
        /// Enumerating a stack runs from top to bottom, so Last() is the first state pushed, the
        /// one recorded before any later change.
        /// </summary>
        public void UndoAll()
        {
            if (!IsEmpty)
            {
                _undoAction.Invoke(_historyStack.Last());
                Clear();
            }
        }

        public void Clear()
        {
            _historyStack.Clear();
        }

        # endregion
    }
}
