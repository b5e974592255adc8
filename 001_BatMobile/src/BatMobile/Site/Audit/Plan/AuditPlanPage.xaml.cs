/*
 * Code-behind for a page that shows a PDF plan under an audit overlay layer, passing touch events
 * to that layer and to the page's AuditPlanViewModel. When a document loads, the element-loaded
 * flag is reset and the audit view model is loaded with the layer's current matrix and the PDF
 * view's size. The next render then displays the elements once. Tooltip bounds for out-of-plan
 * elements are recomputed when the layer's matrix or tooltip size changes, or when such an element
 * is tapped. Toolbar orientation and sizes switch whenever the page's width or height changes.
 */
using BatMobile.Site.Audit.Elements.ViewModel;
using BatMobile.Site.Audit.Viewer;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Framework;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Audit.Plan
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AuditPlanPage : PageSkeleton
	{
		public Thickness AuditButtonsPadding { get; protected set; }
		public string AuditToolbarIcon { get; protected set; }

		public AuditPlanPage(IPageSkeletonViewModel vm) : base(vm, false, true)
		{
			// In a demo session, an extra contact item is inserted at the front of the primary
			// toolbar items before the XAML is initialized.
			if (ApplicationServices.Session.IsDemoSession)
				ToolBarItemsPrimary.Insert(0, new SkeletonToolBarItem(
					"\uF059",
					Wording.Skeleton.contact,
					new Command(async () => await ApplicationServices.DisplayContactPopup()),
					FontAwesomeTypes.Solid));
			InitializeComponent();
			// Item templates are assigned after InitializeComponent, because the named stacks only
			// exist once it has run.
			BindableLayout.SetItemTemplate(auditButtonsStack, LoadDataTemplate());
			// Each out-of-plan item gets a new ElementOutOfPlanTemplate whose root is this page.
			BindableLayout.SetItemTemplate(outOfPlanStack, new DataTemplate(() => new ElementOutOfPlanTemplate { root = this }.LoadDataTemplate()));
			auditLayer.TooltipSizeChanged += AuditLayer_TooltipSizeChanged;
			auditLayer.MatrixChanged += AuditLayer_MatrixChanged;
		}

		private void AuditLayer_MatrixChanged(object sender, EventArgs e)
		{
			ComputeTooltipBounds();
		}

		void AuditLayer_TooltipSizeChanged(object sender, EventArgs e)
		{
			ComputeTooltipBounds();
		}

		async void DocumentView_DocumentLoaded(object sender, EventArgs e)
		{
			if (ViewModel is AuditPlanViewModel planVM)
			{
				// Clearing the flag lets the next DocumentRendered display the elements again for
				// the newly loaded document.
				_areElementsLoaded = false;
				planVM.IsPdfLoaded = true;
				await planVM.LoadAuditViewModelAsync(auditLayer.Matrix, new Size(pdfView.Width, pdfView.Height));
			}
		}

		/// <summary>
		/// Guards DisplayElementsAsync so it runs once per loaded document. It is set before the
		/// await, so renders that arrive during the await do not start a second call.
		/// </summary>
		bool _areElementsLoaded = false;
		async void DocumentView_DocumentRendered(object sender, EventArgs e)
		{
			if (ViewModel is AuditPlanViewModel planVM)
			{
				if (!_areElementsLoaded)
				{
					_areElementsLoaded = true;
					try
					{
						await planVM.DisplayElementsAsync(CancellationToken.None, false);
					}
					catch (OperationCanceledException) { }
				}
			}
		}

		void pdfView_SingleTapped(object sender, SolbeRia.XForms.PointEventArgs e)
		{
			auditLayer.PdfViewSingleTapped(sender, e);
		}

		void pdfView_LongTapped(object sender, SolbeRia.XForms.PointEventArgs e)
		{
			auditLayer.PdfViewLongTapped(sender, e);
		}

		async void AuditLayerMatrixChanged(object sender, EventArgs e)
		{
			// Reloads only once a plan source exists, using the current matrix and the PDF view's
			// size.
			if (ViewModel is AuditPlanViewModel planVM && planVM.PlanSource != null)
				await planVM.LoadAuditViewModelAsync(auditLayer.Matrix, new Size(pdfView.Width, pdfView.Height));
		}

		/// <summary>
		/// The visual of the last tapped out-of-plan element, which anchors the tooltip in
		/// ComputeTooltipBounds.
		/// </summary>
		Xamarin.Forms.VisualElement _selectedTemporaryElement = null;
		async void ElementOutOfPlan_Tapped(object sender, EventArgs e)
		{
			if (sender is Xamarin.Forms.VisualElement vElt &&
				ViewModel is AuditPlanViewModel planVM &&
				vElt.BindingContext is AuditElementPlanItemViewModel aepivm)
			{
				_selectedTemporaryElement = vElt;
				// forceUpdate skips the IsSelectedShapeOutOfPlan check, because the selection is
				// made only after the bounds are computed.
				ComputeTooltipBounds(forceUpdate: true);
				await planVM.SelectElementAsync(aepivm);
			}
		}

		void ComputeTooltipBounds(bool forceUpdate = false)
		{
			if (ViewModel is AuditPlanViewModel avm && (forceUpdate || avm.AuditViewModel.IsSelectedShapeOutOfPlan) && _selectedTemporaryElement != null)
			{
				// If no ILocationSpotter is registered, both points fall back to (0,0).
				var point = DependencyService.Get<ILocationSpotter>()?.GetCoordinates(_selectedTemporaryElement) ?? default;
				var axisPoint = DependencyService.Get<ILocationSpotter>()?.GetCoordinates(planLayout) ?? default;
				int margin = 8;

				var tooltipSize = auditLayer.GetTooltipSize();
				if (Orientation == PageOrientation.Horizontal)
				{
					// Landscape example: with point.Y = 300, axisPoint.Y = 100 and tooltip height
					// 80, top = 300 - 100 - 40 + 15 = 175. If auditLayer.Height is 200, this is
					// clamped to 200 - 80 - 8 = 112. The x value stays at the margin.
					var top = point.Y - axisPoint.Y - tooltipSize.Height / 2 + 15;
					auditLayer.TooltipBounds = new Rectangle(
					   x: margin,
					   y: Math.Min(Math.Max(margin, top), auditLayer.Height - tooltipSize.Height - margin),
					   width: AbsoluteLayout.AutoSize,
					   height: AbsoluteLayout.AutoSize);
				}
				else
				{
					// Portrait uses the element's X directly. With X = 20 and tooltip width 100,
					// left = 20 - 50 + 15 = -15, which is clamped up to the margin of 8.
					var left = point.X - tooltipSize.Width / 2 + 15;
					auditLayer.TooltipBounds = new Rectangle(
						x: Math.Min(Math.Max(margin, left), auditLayer.Width - tooltipSize.Width - margin),
						y: margin,
						width: AbsoluteLayout.AutoSize,
						height: AbsoluteLayout.AutoSize);
				}
			}
		}

		void pdfView_MoveTried(object sender, SolbeRia.XForms.PointEventArgs e)
		{
			if (ViewModel as AuditPlanViewModel is AuditPlanViewModel avm)
			{
				// The tapped view point is converted through TransformViewPosition before the
				// long-press creation point is moved.
				avm.AuditViewModel.MoveLongPressCreationPoint(avm.AuditViewModel.TransformViewPosition(e.Point));
			}
		}

		void pdfView_TouchUp(object sender, EventArgs e)
		{
			if (ViewModel as AuditPlanViewModel is AuditPlanViewModel avm)
			{
				// Releasing the touch lets the plan be moved again.
				avm.AuditViewModel.SetCanMovePlan(true);
			}
		}

		protected override bool OnBackButtonPressed()
		{
			if (ViewModel as AuditPlanViewModel is AuditPlanViewModel avm)
			{
				// While in edition, Back cancels the edition and consumes the press instead of
				// navigating.
				if (avm.AuditViewModel.IsInEdition)
				{
					(avm as AuditPlanViewModel).AuditViewModel.CancelEditionCommand.Execute(null);
					return true;
				}
			}
			return base.OnBackButtonPressed();
		}

		protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			// Only width or height changes rebuild the toolbar layout, and only once a view model
			// exists.
			if (ViewModel != null && (propertyName.Equals(nameof(Width)) || propertyName.Equals(nameof(Height))))
			{
				UpdateAuditToolbarLayout();
			}
		}

		protected void UpdateAuditToolbarLayout()
		{
			if (ViewModel as AuditPlanViewModel is AuditPlanViewModel planVM)
			{
				// Width greater than height counts as landscape. Equal sizes take the horizontal
				// layout.
				if (Width > Height)
				{
					auditButtonsStack.Orientation = StackOrientation.Vertical;
					auditToolbarStack.Orientation = StackOrientation.Vertical;
					AuditButtonsPadding = new Thickness(8, 0);
					AuditToolbarIcon = "\uF053";
					toolbarTranslateBehavior.XTranslation = 50;
					toolbarTranslateBehavior.YTranslation = 0;
					// A closed toolbar is shifted 50 along the same axis the translate behavior
					// uses.
					auditToolbarFrame.TranslationX = planVM.IsToolbarOpened ? 0 : 50;
					auditToolbarFrame.TranslationY = 0;
					// A value of -1 clears the size request so the frame sizes itself.
					auditToolbarFrame.WidthRequest = -1;
					auditToolbarFrame.HeightRequest = 60;
					openToolbarButton.HeightRequest = 60;
					openToolbarButton.WidthRequest = 30;
					actionsStackGlobal.Orientation = StackOrientation.Vertical;

					actionsSeparator.HeightRequest = -1;
					actionsSeparator.WidthRequest = 0.5;
				}
				else
				{
					auditButtonsStack.Orientation = StackOrientation.Horizontal;
					auditToolbarStack.Orientation = StackOrientation.Horizontal;
					AuditButtonsPadding = new Thickness(0, 4);
					AuditToolbarIcon = "\uF077";
					toolbarTranslateBehavior.XTranslation = 0;
					toolbarTranslateBehavior.YTranslation = 50;
					auditToolbarFrame.TranslationY = planVM.IsToolbarOpened ? 0 : 50;
					auditToolbarFrame.TranslationX = 0;
					auditToolbarFrame.WidthRequest = 60;
					auditToolbarFrame.HeightRequest = -1;
					openToolbarButton.HeightRequest = 30;
					openToolbarButton.WidthRequest = 60;
					actionsStackGlobal.Orientation = StackOrientation.Horizontal;

					actionsSeparator.HeightRequest = 0.5;
					actionsSeparator.WidthRequest = -1;
				}
				// Both properties are auto-properties without notification, so bindings learn of
				// the new values only through these calls.
				OnPropertyChanged(nameof(AuditButtonsPadding));
				OnPropertyChanged(nameof(AuditToolbarIcon));
			}
		}
	}
}
