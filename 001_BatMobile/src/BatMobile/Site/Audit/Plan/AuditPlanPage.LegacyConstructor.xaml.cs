/*
 * Builds the visit plan page by wiring the PDF viewer, audit layer, toolbar and navigation
 * controls to view-model properties through bindings. Each binding path is a property name from
 * AuditPlanViewModel, so it resolves only when the page's binding context exposes that property.
 * Several visibility and content rules are computed inline by a small one-way converter that wraps
 * a lambda.
 */
using System;
using System.Globalization;
using BatMobile.Site.Audit.Elements.ViewModel;
using BatMobile.Skeleton.Framework;
using BatMobile.Site.Audit.Viewer;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.PdfViewer;
using SolbeRia.XForms.SDK.Behaviors;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.Site.Audit.Elements.ElementsList;
using BatMobile.Site.Plan;

namespace BatMobile.Site.Audit.Plan
{
    /// <summary>
	/// Page de la visite
	/// </summary>
    public partial class AuditPlanPage : PageSkeleton
    {
        #region Constructor

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="audit">Visite à afficher</param>
        public AuditPlanPage(Data.Model.Audit audit)
        {
            // The title binding is attached before the XAML loads, so it is already in place
            // whatever binding context the page later receives.
            SetBinding(TitleProperty, new Binding(nameof(AuditPlanViewModel.Title)));
            InitializeComponent();
            Init(audit);

            // The two-way viewer bindings let the PDF control push values back, such as its
            // measured height and width into PlanTranslationHelper, and read values like
            // PointToMoveDocumentTo.
            pdfView.SetBinding(LayeredPdfView.PdfSourceProperty,
                new Binding(nameof(AuditPlanViewModel.PlanSource), BindingMode.TwoWay));
            pdfView.SetBinding(LayeredPdfView.PdfInfosExporterProperty, new Binding(nameof(AuditPlanViewModel.PDFInfosExporter), BindingMode.TwoWay));
            pdfView.SetBinding(LayeredPdfView.MoveToPointProperty, new Binding(nameof(AuditPlanViewModel.PointToMoveDocumentTo), BindingMode.TwoWay));
            pdfView.SetBinding(LayeredPdfView.ViewerHeightProperty, new Binding($"{nameof(AuditPlanViewModel.PlanTranslationHelper)}.{nameof(PlanTranslationHelper.ViewerHeight)}", BindingMode.TwoWay));
            pdfView.SetBinding(LayeredPdfView.ViewerWidthProperty, new Binding($"{nameof(AuditPlanViewModel.PlanTranslationHelper)}.{nameof(PlanTranslationHelper.ViewerWidth)}", BindingMode.TwoWay));
            pdfView.SetBinding(LayeredPdfView.IsMovingProperty, new Binding(nameof(AuditPlanViewModel.CanMovePlan), BindingMode.TwoWay));
            pdfView.SetBinding(LayeredPdfView.ConnectionDisabledProperty, new Binding(nameof(AuditPlanViewModel.ConnectionDisabled), BindingMode.TwoWay));
            pdfView.SetBinding(LayeredPdfView.DownloadAgainCommandProperty, new Binding(nameof(AuditPlanViewModel.DownloadAgainCommand), BindingMode.OneWay));

            auditLayer.SetBinding(AuditLayer.AuditCanvasViewModelProperty, new Binding(nameof(AuditPlanViewModel.AuditViewModel), BindingMode.OneWay));

            // The separator is shown only when the switcher exposes a non-null
            // SwitchToAuditElementsListCommand, so it disappears when no elements-list command is
            // available.
            actionsSeparator.SetBinding(BoxView.IsVisibleProperty, new Binding($"{nameof(AuditPlanViewModel.AuditElementsListSwitcher)}.{nameof(AuditElementsListSwitcher.SwitchToAuditElementsListCommand)}",
                BindingMode.OneWay, new SourceConverter((fromSource) =>
                {
                    return (fromSource != null);
                })));

            auditToolbarStack.SetBinding(StackLayout.IsVisibleProperty, new Binding(nameof(AuditPlanViewModel.PlanError),
                BindingMode.OneWay, new SourceConverter((fromSource) =>
                {
                    // The audit toolbar is hidden only when PlanError's text parses as true:
                    // "True" hides it, while "False" or any text that does not parse as a boolean
                    // keeps it visible.
                    return !bool.TryParse(fromSource.ToString(), out bool planErrorValue) || !planErrorValue;
                })));

            prevArrow.SetBinding(RoundedButton.CommandProperty,
                new Binding(nameof(AuditPlanViewModel.SwitchToPreviousPlanCommand), BindingMode.OneWay)
                );
            nextArrow.SetBinding(RoundedButton.CommandProperty,
                new Binding(nameof(AuditPlanViewModel.SwitchToNextPlanCommand), BindingMode.OneWay)
                );

            resetFiltersButton.SetBinding(Button.CommandProperty,
                new Binding(nameof(AuditPlanViewModel.ResetFiltersCommand), BindingMode.OneWay)
            );

            // The converter ignores the incoming value and always returns actionsStackGlobal, so
            // each change of IsToolbarOpened reassigns that same object as the items source.
            PageContent.SetBinding(BindableLayout.ItemsSourceProperty, new Binding(nameof(AuditPlanViewModel.IsToolbarOpened), BindingMode.OneWay, new SourceConverter((fromSource) =>
            {
                return actionsStackGlobal;
            })));
            PageContent.SetBinding(PageSkeleton.IsFooterVisibleProperty, new Binding(nameof(AuditPlanViewModel.IsToolbarOpened), BindingMode.OneWay));

            toolbarTranslateBehavior.SetBinding(FadeBaseBehavior.IsVisibleProperty,
                new Binding(nameof(AuditPlanViewModel.IsToolbarOpened), BindingMode.OneWay)
            );
            auditButtonsStack.SetBinding(BindableLayout.ItemsSourceProperty,
                new Binding(nameof(AuditPlanViewModel.AuditButtons), BindingMode.OneWay)
            );
            openToolbarButton.SetBinding(ContentButton.CommandProperty, new Binding(nameof(AuditPlanViewModel.SwitchToolbarVisibiltyCommand), BindingMode.OneWay));
            // A boxed boolean is never null, so the button is enabled whenever the converter
            // receives an IsInEdition value, whether true or false.
            openToolbarButton.SetBinding(IsEnabledProperty,
                new Binding($"{nameof(AuditPlanViewModel.AuditViewModel)}.{nameof(AuditCanvasViewModel.IsInEdition)}", BindingMode.OneWay,
                    new SourceConverter((fromSource) => { return (fromSource != null); }))
            );
            openToolbarButton.SetBinding(ContentButton.ContentProperty, new Binding(nameof(AuditPlanViewModel.IsToolbarOpened), BindingMode.OneWay,
                new SourceConverter((fromSource) =>
                {
                    // Only a true boolean selects the Close icon, and every other value, including
                    // null or a non-boolean, falls back to the Menu icon.
                    if (fromSource is bool isOpenValue && isOpenValue)
                    {
                        return MaterialDesignIcons.Close;
                    }
                    return MaterialDesignIcons.Menu;
                }))
            );
        }
        #endregion

        #region Converter

        /// <summary>
        /// Convertisseur à sens unique basé sur une fonction
        /// </summary>
        private sealed class SourceConverter : IValueConverter
        {
            /// <summary>
            /// Every conversion is delegated to this function, which receives the bound source
            /// value as it is.
            /// </summary>
            private readonly Func<object, object> _convert;

            public SourceConverter(Func<object, object> convert)
            {
                _convert = convert;
            }

            /// <summary>
            /// The target type, parameter and culture are not passed on, so the lambda alone
            /// decides the result.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return _convert(value);
            }

            /// <summary>
            /// The value is returned unchanged in this direction. Every binding in this page that
            /// uses the converter is one-way, so this path is not used by them.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value;
            }
        }
        #endregion
    }
}
