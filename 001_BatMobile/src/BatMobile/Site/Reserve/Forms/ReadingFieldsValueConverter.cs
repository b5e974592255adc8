/*
 * Turns a form field view model into the read-only text shown for it, using each field type's own
 * display property, and turns anything else into an empty string.
 */
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Forms.CoreFields;
using BatMobile.Site.Reserve.Forms.CoreFields.MultipleChoices;
using BatMobile.Site.Reserve.Forms.LegacyFields.DateButoir;
using BatMobile.Site.Reserve.Forms.LegacyFields.Entreprise;
using BatMobile.Site.Reserve.Forms.LegacyFields.Etape;
using BatMobile.Site.Reserve.Forms.LegacyFields.Intitule;
using BatMobile.Site.Reserve.Forms.LegacyFields.Localisation;
using BatMobile.Site.Reserve.Forms.LegacyFields.Lot;
using BatMobile.Site.Reserve.Forms.LegacyFields.Observation;
using BatMobile.Site.Reserve.Forms.LegacyFields.Priority;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.Forms
{
    public class ReadingFieldsValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is FieldViewModelBase ctrl)
            {
                // In a type switch the first matching case wins, so a type deriving from a later
                // case's type is handled by the earlier case.
                switch (ctrl)
                {
                    case DateFieldViewModel date:
                        // Formatted with the current culture's short date
                        // pattern. The culture argument is not used. No date gives an empty
                        // string.
                        return date.SelectedValue.HasValue ? date.SelectedValue.Value.ToString("d") : string.Empty;
                    case OpenStringListFieldViewModel oslCtrl:
                        // Returned as is, so a null selection reaches the binding as null rather
                        // than as an empty string.
                        return oslCtrl.SelectedValue;
                    case StringListFieldViewModel slCtrl:
                        // A string list selection holds its text in Value; no selection gives an
                        // empty string.
                        return slCtrl.SelectedValue != null ? slCtrl.SelectedValue.Value : string.Empty;
                    case ReserveDateButoirFieldViewModel dbCtrl:
                        return dbCtrl.DateButoirStringValue;
                    case EntrepriseFieldViewModel entCtrl:
                        return entCtrl.EntrepriseName;
                    case EtapeFieldViewModel etapeCtrl:
                        return etapeCtrl.Etape;
                    case IntituleFieldViewModel intitCtrl:
                        return intitCtrl.Intitule;
                    case LocalisationFieldViewModel locCtrl:
                        return locCtrl.Localisation;
                    case LotFieldViewModel lotCtrl:
                        return lotCtrl.LotName;
                    case ObservationFieldViewModel obsvCtrl:
                        return obsvCtrl.Observations;
                    case PriorityFieldViewModel prioCtrl:
                        // Priority must be non-null here; ValueToString produces its text.
                        return prioCtrl.Priority.ValueToString();
                    default:
                        // Field view models of any other type show nothing.
                        return string.Empty;
                }
            }

            // Values that are not field view models, including null, also show an empty string.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // No reverse mapping: the displayed value is passed back unchanged.
            return value;
        }
    }
}
