/*
 * Registers three bindable properties on the page, each calling a static handler when its value
 * changes, and provides a converter between the page mode enum and its integer value.
 */
using System;
using System.Threading.Tasks;
using BatMobile.Skeleton.Framework;
using BatMobile.Site.GrillesCotation.PointsControle;
using BatMobile.SDK.Utils.Tracking;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using SolbeRia.Annotations.Helpers;
using ValueTask = System.Threading.Tasks.ValueTask;
#pragma warning disable HAA0301
#pragma warning disable HAA0401
#pragma warning disable HAA0601

namespace BatMobile.Site.GrillesCotation.View {
    public partial class GrilleMultiPage : PageSkeleton, ITrackablePage {
        /// <summary>
        /// Defaults to CheckList and binds two-way, so a mode set on the page flows back to the
        /// bound source; each change calls PositionModeChanged.
        /// </summary>
        public static readonly BindableProperty PositionModeProperty = BindableProperty.Create(nameof(PositionMode),
            typeof(GrilleMultiPageMode), typeof(GrilleMultiPage),
            GrilleMultiPageMode.CheckList, BindingMode.TwoWay, propertyChanged: PositionModeChanged);

        /// <summary>
        /// One-way binding, so only the source opens or closes the selector; each change calls
        /// OnPtcSelectorOpenedChanged.
        /// </summary>
        [ByPassObservable]
        public static readonly BindableProperty PtcSelectorOpenedProperty = BindableProperty.Create(nameof(PtcSelectorOpened),
            typeof(bool), typeof(GrilleMultiPage),
            false, BindingMode.OneWay, propertyChanged: OnPtcSelectorOpenedChanged);

        public static readonly BindableProperty CreationWizardOpenedProperty = BindableProperty.Create(nameof(CreationWizardOpened),
            typeof(bool), typeof(GrilleMultiPage),
            false, BindingMode.OneWay, propertyChanged: OnCreationWizardOpenedChanged);
    }
    [ObservableIgnore]
    public class GrilleMultiPageModeToIntConverter : IValueConverter {
        public virtual object Convert (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not a GrilleMultiPageMode, null included, converts to 0.
            if (value is GrilleMultiPageMode grilleMultiPageMode)
            {
                return (int) grilleMultiPageMode;
            }
            return 0;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is int i)
            {
                // The cast does not check range, so an integer with no matching member still
                // yields an enum value.
                return (GrilleMultiPageMode) i;
            }
            // Non-integer input, such as null, falls back to CheckList.
            return GrilleMultiPageMode.CheckList;
        }
    }
}
