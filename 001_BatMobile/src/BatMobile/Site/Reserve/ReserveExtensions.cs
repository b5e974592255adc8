/*
 * Extension helpers that turn defect state codes into wording and colors, map a defect to its
 * application module, transform plan positions, copy defects and test task-company membership.
 * They handle two state representations, the integer STATE_ constants on ReserveModelBase and the
 * ReserveState enum, and each has its own result for unknown values. GetModule is what the
 * visibility check in the access service base uses to choose which module to test.
 */
using BatMobile.Modules;
using BatMobile.Site.Assignation;
using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Site.Models;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.MultiLevel;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Site.Reserve.ReserveModules;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using static BatMobile.Site.Reserve.Base.ReserveModelBase;
using static BatMobile.Site.Reserve.Base.ReserveState;

namespace BatMobile.Site.Reserve
{
    public static class ReserveExtensions
    {
        /// <summary>
        /// Unknown codes fall back to the raised wording instead of failing, unlike GetColor, which
        /// throws for them.
        /// </summary>
        public static string StateToString(this int state)
        {
            switch (state)
            {
                case STATE_PENDING:
                    return Wording.Business.pending;

                case STATE_LEVE:
                    return Wording.Business.raised;

                case STATE_LIVRE:
                    return Wording.Business.corrected;

                case STATE_CLOS:
                    return Wording.Business.validated;

                case STATE_ABANDON:
                    return Wording.Business.aborted;

                default:
                    return Wording.Business.raised;
            }
        }

        /// <summary>
        /// Enum values that match no case give an empty string rather than a fallback wording.
        /// </summary>
        public static string GetEtatFromValue(this ReserveState value)
        {
            switch (value)
            {
                case Raised:
                    return Wording.Business.raised;

                case Corrected:
                    return Wording.Business.corrected;

                case Validated:
                    return Wording.Business.validated;

                case Aborted:
                    return Wording.Business.aborted;

                case Pending:
                    return Wording.Business.pending;

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Abandoned defects count as closed along with validated ones; pending, raised and
        /// corrected ones are open.
        /// </summary>
        public static bool IsClosed(this int state)
        {
            return state == STATE_CLOS || state == STATE_ABANDON;
        }

        public static ApplicationModule GetModule(this ReserveModelBase reserve)
        {
            // OBVOBEX defects share the OPR model type and are distinguished only by IsObvobex.
            if (reserve is ReserveOprModel o) return o.IsObvobex ? ApplicationModule.OBVOBEX : ApplicationModule.OPR;
            // Only OPR and GDC model types are recognized; any other subtype reaches the throw
            // below.
            if (reserve is ReserveGdcModel) return ApplicationModule.GDC;
            throw new ArgumentException("Wrong reserve type.", nameof(reserve));
        }

        /// <summary>
        /// Each of the five integer states picks a named color resource from the application
        /// resources; any other state throws before the lookup.
        /// </summary>
        public static Xamarin.Forms.Color GetColor(this ReserveModelBase reserve)
        {
            string resource;
            switch (reserve.State)
            {
                case ReserveModelBase.STATE_LEVE:
                    resource = "RaisedColor";
                    break;

                case ReserveModelBase.STATE_LIVRE:
                    resource = "CorrectedColor";
                    break;

                case ReserveModelBase.STATE_CLOS:
                    resource = "ValidatedColor";
                    break;

                case ReserveModelBase.STATE_ABANDON:
                    resource = "AbortedColor";
                    break;

                case ReserveModelBase.STATE_PENDING:
                    resource = "PendingColor";
                    break;

                default:
                    throw new Exception("No valid color for state");
            }

            Application.Current.Resources.TryGetValue(resource, out var color);

            var result = (Xamarin.Forms.Color)color;

            // Rebuilding the color from R, G and B alone gives a fully opaque color, even if the
            // resource had transparency.
            return new Xamarin.Forms.Color(result.R, result.G, result.B);
        }

        /// <summary>
        /// Maps a point through the matrix into normalized image space, where the image spans 0 to
        /// 1 on both axes. Example: with a uniform scale of 0.5, (1,1) maps to (0.5,0.5) and is
        /// inside, while (3,0) maps to (1.5,0) and is outside. A null matrix throws
        /// ArgumentNullException.
        /// </summary>
        public static (Point Point, bool IsOutside) TransformedPosition(this Point position, SKMatrix? matrix)
        {
            if (matrix is SKMatrix m)
            {
                var transformedPosition = m.MapPoint(position.ToSKPoint());
                bool isOutsideImage = !Rectangle.FromLTRB(0f, 0f, 1, 1).Contains(transformedPosition.ToFormsPoint());
                return (transformedPosition.ToFormsPoint(), isOutsideImage);
            }
            else
            {
                throw new ArgumentNullException("No matrix");
            }
        }

        public static async Task<ReserveModelBase> CopyAsync(this ReserveModelBase reserve)
        {
            // The copy always restarts as a raised defect of the OPR module, whatever the source's
            // state and module were.
            var clone = reserve.Copy();
            clone.State = STATE_LEVE;
            clone.ReserveModuleId = ReserveModules.ReserveModules.OprModule.Id;
            // When CanUserAssignToTacheEntrepriseAsync returns false, the copy's Entreprise and
            // Lot are both cleared.
            if (!await clone.CanUserAssignToTacheEntrepriseAsync())
            {
                clone.Entreprise = null;
                clone.Lot = null;
            }

            return clone;
        }

        public static bool DoesReserveBelongToLotEntreprise(this ReserveModelBase reserve,
                                                            ITacheChantier tache,
            EntrepriseModel entreprise)
        {
            // Both stored ids must be non-empty, both navigation objects must be present, and
            // their ids must equal the given company's and task's ids; failing any one of these
            // gives false.
            return !string.IsNullOrEmpty(reserve.EntrepriseId) && !string.IsNullOrEmpty(reserve.TacheId) &&
                   reserve.Entreprise != null && reserve.Entreprise.Id.Equals(entreprise?.Id) && reserve.Lot != null &&
                   reserve.Lot.Id.Equals(tache?.Id);
        }
    }
}
