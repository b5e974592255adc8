/*
 * Code-behind for a view that shows a plan document and routes touches and drag-and-drop on it to
 * the bound BienViewModel and its SelectedPlan. Load and render events of the document view decide
 * when plan elements are displayed, tap events go either to the measure layer or to view model
 * commands, and drag events shift the plan and place dropped reserve items. Every handler reads
 * the view model from BindingContext and does nothing when that is not a BienViewModel.
 */
using BatMobile.Services;
using BatMobile.SDK.Utils.Tracking;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Forms.Xaml;

using SolbeRia.XForms.SDK;
using SolbeRia.XForms;
using SolbeRia.XForms.SDK.Controls.DragAndDrop.Effects;

using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Site.Plan;

namespace BatMobile.Site.GrillesCotation.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PlanGDCPage : Xamarin.Forms.ContentView
	{
		public Xamarin.Forms.Command<DroppableEffectArgs> DropReserveCommand { get; set; }

		public Xamarin.Forms.Command<Xamarin.Forms.Point> DragMovedCommand { get; set; }

		public Xamarin.Forms.Command DragLeftCommand { get; set; }

		/// <summary>
		/// Cleared on each DocumentLoaded and set on the first render after it, so
		/// DisplayElementsAsync runs once per loaded document rather than on every re-render.
		/// </summary>
		private bool _areReservesLoaded = false;

		public PlanGDCPage()
		{
			// Assigned before InitializeComponent because these auto-properties raise no change
			// notification, so XAML bindings reading them must find them already set.
			DropReserveCommand = new Xamarin.Forms.Command<DroppableEffectArgs>(async (a) => await DropReserveAsync(a));
			DragMovedCommand = new Xamarin.Forms.Command<Xamarin.Forms.Point>((p) => ShiftPlan(p));
			DragLeftCommand = new Xamarin.Forms.Command(StopPlanShifting);

			InitializeComponent();
		}

		private void DocumentView_DocumentLoaded(object sender, System.EventArgs e)
		{
			BienViewModel bienVM = BindingContext as BienViewModel;
			if (bienVM != null && bienVM.SelectedPlan != null)
			{
				_areReservesLoaded = false;

				bienVM.SelectedPlan.IsPdfLoaded = true;
			}
		}

		private async void DocumentView_DocumentRendered(object sender, System.EventArgs e)
		{
			object bc = this.BindingContext;
			BienViewModel bienVM = bc as BienViewModel;
			if (bienVM != null && bienVM.SelectedPlan != null)
			{
				if (!_areReservesLoaded)
				{
					_areReservesLoaded = true;

					try
					{
						// The flag is set before awaiting, so a render raised while this call is
						// still running does not start a second display.
						await bienVM.SelectedPlan.DisplayElementsAsync(CancellationToken.None);
					}
					catch (System.OperationCanceledException)
					{
						//Nothing to do, just quit.
					}
				}

				// Unlike the element display, pending arrows are loaded on every render.
				await bienVM.SelectedPlan.LoadPendingArrows();
			}
		}

		private async Task DropReserveAsync(DroppableEffectArgs args)
		{
			object bc = this.BindingContext;
			BienViewModel bienVM = bc as BienViewModel;
			// bc is reused for the drag payload; only drags carrying a ReserveGdcItemViewModel are
			// handled.
			if (bienVM != null && (bc = args.DragContext) is ReserveGdcItemViewModel reserveGdcVM)
			{
				Xamarin.Forms.Point location = pdfView.PdfInfosExporter.TransformToDocumentPosition(args.Position.X, args.Position.Y);

				// The transformed position is checked against the unit square, so (0.5, 0.3)
				// places the item while (1.2, 0.4), dropped beyond the page, only clears the
				// long-press state.
				if (new Xamarin.Forms.Rectangle(0, 0, 1, 1).Contains(location))
				{
					await bienVM.PlacePoiOnCurrentPlan(location, reserveGdcVM);
					SegmentAnalyticsService.TrackMoveDefect(DefectMoveType.DragDrop);
				}
				else
				{
					bienVM.SelectedPlan.IsReservesLongPressed = false;
				}

				// Runs on both branches, ending the continuous plan movement that DragMovedCommand
				// started.
				StopPlanShifting();
			}
		}

		private void pdfView_SingleTapped(object sender, SolbeRia.XForms.PointEventArgs e)
		{
			BienViewModel bienVM = BindingContext as BienViewModel;
			if (bienVM != null)
			{
				// Measure mode takes precedence over the input-mode command.
				if (bienVM.IsInMeasureMode)
				{
					measureLayer.PdfViewSingleTapped(sender, e);
				}
				else if (bienVM.InputModeCommand != null && bienVM.InputModeCommand.CanExecute(e.Point))
				{
					bienVM.InputModeCommand.Execute(e.Point);
				}
			}
		}

		private void pdfView_LongTapped(object sender, SolbeRia.XForms.PointEventArgs e)
		{
			BienViewModel bienVM = BindingContext as BienViewModel;
			if (bienVM != null)
			{
				// Same routing as a single tap, with the long-tap command as fallback.
				if (bienVM.IsInMeasureMode)
				{
					measureLayer.PdfViewLongTapped(sender, e);
				}
				else if (bienVM.LongTapPositionActionsCommand != null && bienVM.LongTapPositionActionsCommand.CanExecute(e.Point))
				{
					bienVM.LongTapPositionActionsCommand.Execute(e.Point);
				}
			}
		}

		private void ShiftPlan(Xamarin.Forms.Point point)
		{
			BienViewModel bienVM = BindingContext as BienViewModel;
			if (bienVM != null && bienVM.SelectedPlan != null)
			{
				bienVM.SelectedPlan.PlanTranslationHelper.ElementMoved(null, new PointEventArgs(point));
			}
		}

		private void StopPlanShifting()
		{
			BienViewModel bienVM = BindingContext as BienViewModel;
			if (bienVM != null && bienVM.SelectedPlan != null)
			{
				bienVM.SelectedPlan.PlanTranslationHelper.CancelContinuousMovement();
			}
		}

		private void pdfView_TouchUp(object sender, System.EventArgs e)
		{
			BienViewModel bienVM = BindingContext as BienViewModel;
			if (bienVM != null && bienVM.SelectedPlan != null)
			{
				//From iOs 13, the PanGesture do not stop when you take your finger off the screen : that behavior is
				//added to the interface and passed here, in order to authorise movement in platform services again.
				bienVM.SelectedPlan.MeasureViewModel.SetCanMovePlan(true);
			}
		}

		private void pdfView_MoveTried(object sender, SolbeRia.XForms.PointEventArgs e)
		{
			BienViewModel bienVM = BindingContext as BienViewModel;
			if (bienVM != null && bienVM.SelectedPlan != null)
			{
				// The view point is converted with TransformViewPosition before moving the
				// long-press creation point.
				bienVM.SelectedPlan.MeasureViewModel.MoveLongPressCreationPoint(bienVM.SelectedPlan.MeasureViewModel.TransformViewPosition(e.Point));
			}
		}
	}
}
