/*
 * Keeps an undo history of audit canvas element states on a stack. Callers push states with
 * StackState; UndoAction pops the newest and passes it to the callback given at construction.
 * UndoAll passes only the oldest state to that callback, then empties the stack. A partial
 * AuditLayer part here also declares a bindable IsPdfLoaded flag that defaults to false.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using BatMobile.Services;
using BatMobile.SDK.Controls;
using BatMobile.Services;
using BatMobile.Site.Audit.Elements;
using SolbeRia.XForms.PdfViewer.Layers;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Audit.Viewer
{
    public partial class AuditLayer : CanvasPdfContentLayer
    {
        public static readonly BindableProperty IsPdfLoadedProperty = BindableProperty.Create(nameof(IsPdfLoaded), typeof(bool), typeof(AuditLayer), false);
    }

    public class AuditShapeEditionHistory
	{
        #region Properties

	    private Stack<AuditCanvasElementViewModelBase> _historyStack;

	    private Action<AuditCanvasElementViewModelBase> _undoAction;

        public bool IsEmpty => !_historyStack.Any();

	    #endregion

	    #region Constructor

	    public AuditShapeEditionHistory(Action<AuditCanvasElementViewModelBase> action)
	    {
	        _historyStack = new Stack<AuditCanvasElementViewModelBase>();
	        _undoAction = action;
	    }

	    #endregion

	    #region Functions

        public void StackState(AuditCanvasElementViewModelBase state)
	    {
	        _historyStack.Push(state);
	    }

	    public void UndoAction()
	    {
	        if (IsEmpty) return;

	        _undoAction(_historyStack.Pop());
	    }

	    public void UndoAll()
	    {
	        if (IsEmpty) return;

            // Stack enumeration runs from top to bottom, so Last() yields the first state pushed:
            // after pushing A, B and C, the callback receives A and the stack is then cleared.
            _undoAction(_historyStack.Last());
	        Clear();

	    }

	    public void Clear()
	    {
	        _historyStack.Clear();
	    }

        #endregion
    }
}
