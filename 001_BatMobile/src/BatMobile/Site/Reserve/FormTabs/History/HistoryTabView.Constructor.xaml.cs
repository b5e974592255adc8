/*
 * Keeps the history tab in step with its view model: once a HistoryTabViewModel is the binding
 * context, the tab's enabled state follows IsTabEnabled, and each change to HistoryElements
 * re-scrolls the view and updates IsHistoryEmpty.
 */
using Xamarin.Forms;
using BatMobile.Site.Reserve.FormTabs.History;
using System;
using System.Linq;
using SolbeRia.PCL.SDK.Observable;

namespace BatMobile.Site.Reserve.FormTabs.History
{
	public partial class HistoryTabView : ContentView
	{
		public HistoryTabView()
		{
			InitializeComponent();

			// The view model only exists once a binding context is assigned, so the wiring happens
			// here; a context of any other type arrives as null and is ignored.
			BindingContextChanged += (_, __)
					=> BindingContextChangedHandler(BindingContext as HistoryTabViewModel);
		}
		void BindingContextChangedHandler(HistoryTabViewModel contextModel)
		{
			if (contextModel == null)
				return;
			this.SetBinding(IsEnabledProperty, nameof(contextModel.IsTabEnabled));
            contextModel.HistoryElements.CollectionChanged += (_, __) =>
            {
                // An empty list scrolls histoScrollView to the start of histoFrame, otherwise to
                // its end, in both cases without animation.
                bool isHistoryEmpty = contextModel.HistoryElements.Count < 1;
                if (isHistoryEmpty)
                {
                    histoScrollView.ScrollToAsync(histoFrame, ScrollToPosition.Start, false);
                    contextModel.IsHistoryEmpty = true;
                }
                else
                {
                    histoScrollView.ScrollToAsync(histoFrame, ScrollToPosition.End, false);
                    contextModel.IsHistoryEmpty = false;
                }
            };

		}

		
	}
}
