/*
 * Provides data access for GDC reserves. It fetches reserves for a plan, bien, zone or whole site
 * and keeps only those an async predicate accepts. It creates reserves numbered from the site-wide
 * counter, and it builds a follow-up reserve whose point is offset from the previous reserve's
 * point on a plan. It also lists the reserves that still carry the temporary suffix and await
 * renumbering. Every change to the counter is saved as soon as it is made, and creating a reserve
 * consumes a number before the model is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.Site;
using BatMobile.Site.Assignation;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.GrillesCotation.PositionnableItem;
using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Site.Numerotations;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Resolver;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;

using Xamarin.Forms;

using BatMobile.Modules;

namespace BatMobile.Site.Reserve.GDC {
    /// <summary>
    /// Service d'accès aux données du module GDC ( ReserveGdcModel )
    /// </summary>
    public class GdcReserveAccessService : ReserveAccessServiceBase {
        /// <summary>
        /// The Id of this module is what the zone query and the creation path pass along to tag GDC
        /// reserves.
        /// </summary>
        public override ReserveModules.ReserveModule ReserveModule => ReserveModules.ReserveModules.GdcModule;

        public GdcReserveAccessService ( ModuleContext context ) : base ( context ) {
        }

        /// <summary>
        /// Récupère les réserves associées à un bien ou à un plan donné.
        /// </summary>
        /// <param name="chantier">Le chantier sur lequel rechercher.</param>
        /// <param name="model">Le bien ou le plan sur lequel rechercher.</param>
        /// <param name="predicate">Un prédicat optionnel permettant de vérifier la présence d'une réserve dans la liste retournée.</param>
        /// <returns>La liste des réserves.</returns>
        protected override async Task<IEnumerable<ReserveModelBase>> GetReservesAsync ( SiteModel chantier, PartBaseModel model, CancellationToken token, Func<ReserveModelBase, Task<bool>> predicate ) {
            // A HashSet is used so that an entry appearing twice in the source list ends up only
            // once in the result.
            HashSet<ReserveModelBase> reserves = new HashSet<ReserveModelBase> ();
            List<ReserveModelBase> uncheckedReserves = new List<ReserveModelBase> ();
            // Only plans, biens and zones are handled; any other model type leaves the list empty
            // and yields an empty result.
            if ( model is PlanModel plan ) {
                uncheckedReserves.AddRange ( await ReservesAccessor.GetReservesByPlanAndModuleAsync ( plan.Id , ReserveModules.ReserveModules.GdcModule.Id ) );
            } else if ( model is BienModel bien ) {
                uncheckedReserves.AddRange ( await bien.GetReservesGDCAsync () );
            } else if ( model is ZoneModel zone ) {
                uncheckedReserves.AddRange ( await ReservesAccessor.GetReservesByZoneAndModuleAsync ( zone.Id , ReserveModule.Id ) );
            }

            // Null entries are skipped before the predicate runs, and a reserve is kept only when
            // the awaited predicate returns true.
            foreach ( ReserveModelBase res in uncheckedReserves.ToList () ) {
                if ( res != null && await predicate ( res ) ) {
                    reserves.Add ( res );
                }
            }

            return reserves;
        }

        /// <summary>
        /// Récupère les réserves du chantier données.
        /// </summary>
        /// <param name="chantier">Le chantier sur lequel rechercher.</param>
        /// <param name="predicate">Un prédicat optionnel permettant de vérifier la présence d'une réserve dans la liste retournée.</param>
        /// <returns>La liste des réserves.</returns>
        protected override async Task<IEnumerable<ReserveModelBase>> GetReservesAsync ( SiteModel chantier, CancellationToken token, Func<ReserveModelBase, Task<bool>> predicate ) {
            HashSet<ReserveModelBase> reserves = new HashSet<ReserveModelBase> ();
            // Nulls are removed here, so the loop can pass each reserve straight to the predicate;
            // the Where is lazy and is enumerated only once, by the loop below.
            IEnumerable<ReserveGdcModel> uncheckedReserves = (await ReservesAccessor.GetReservesGdcBySiteAsync ( chantier ).NoSync ()).Where ( r => r != null );
            foreach ( ReserveGdcModel res in uncheckedReserves ) {
                if ( await predicate ( res ) ) {
                    reserves.Add ( res );
                }
            }
            return reserves;
        }

        public async Task<IEnumerable<ReserveGdcModel>> GetTypedReserves ( SiteModel chantier , IEnumerable<PartBaseModel> models , CancellationToken ct = default ( CancellationToken ) ) {
            // OfType drops anything that is not a ReserveGdcModel rather than throwing on it.
            return (await GetReservesAsync ( chantier , models , ct )).OfType<ReserveGdcModel> ();
        }
        public async Task<IEnumerable<ReserveGdcModel>> GetTypedReserves ( SiteModel chantier , PartBaseModel model , CancellationToken ct = default ( CancellationToken ) ) {
            return (await GetReservesAsync ( chantier , model , ct )).OfType<ReserveGdcModel> ();
        }

        /// <summary>
        /// Creates a new gdc reserve.
        /// </summary>
        /// <param name="chantier">The project chantier</param>
        /// <param name="idContainer">Id of the container for the reserve</param>
        public virtual async Task<ReserveGdcModel> CreateTypedReserveAsync ( SiteModel chantier , string idContainer ) {
            // The as cast gives null if CreateReserveAsync returns a non-GDC reserve, which is
            // possible only when that method is overridden.
            return await CreateReserveAsync ( chantier , idContainer ) as ReserveGdcModel;
        }

        public override async Task<ReserveModelBase> CreateReserveAsync ( SiteModel chantier , string idContainer ) {
            // The site counter is incremented and saved first, so the number given to the model is
            // already stored.
            int number = await IncrementCurrentNumberAsync ( chantier , idContainer );
            string guid = IdFactory.CreateId ( typeof ( ReserveGdcModel ) );
            // The new reserve gets the issuer assignations of the site and the last reserve held
            // by GdcFastCreationHelper.
            ReserveGdcModel res = new ReserveGdcModel ( chantier.Id , idContainer , guid , number ,
                ReserveModule.Id , await ReserveModelBase.GetIssuerAssignationsAsync ( chantier ) , GdcFastCreationHelper.GetLastReserve () );
            return res;
        }

        public override async Task<Tuple<ReserveModelBase , Point? , PlanModel>> CreateReserveSuivanteAsync (
            SiteModel chantier ,
            ReserveModelBase initReserve ,
            PlanModel plan ) {
            // Only GDC reserves get a follow-up; any other reserve makes the method return null.
            if ( initReserve is ReserveGdcModel initResGdc ) {
                // Create reserve
                ReserveGdcModel newReserve = await CreateReserveAsync ( chantier , initResGdc.IdBien ) as ReserveGdcModel;
                // The new reserve copies its data from the previous one after it is created.
                await newReserve.InitFromPrevious ( initResGdc );

                // Point
                Point? newPoint = null;
                // Plan donné à null si next ( pas double tap )
                if ( plan == null ) {
                    // With no plan given, the plan comes from the valid points of the previous
                    // reserve. With several points the user picks one of their plans, with exactly
                    // one its plan is loaded, and with none the plan stays null and no point is
                    // computed.
                    IEnumerable<PositionnableItemModel> pois = await ReservesAccessor.GetValidPoisByReserveAsync ( initResGdc.Id );
                    if ( pois.Count () > 1 ) {
                        // Sélection à la main !!
                        PlanSelectorViewModel planSelectorVM =
                            new PlanSelectorViewModel ( pois.Select ( p => p.IdPlan ) , BatMobile.Wording.Skeleton.subtitlePlaceDefect );
                        await planSelectorVM.InitAsync ();
                        // If the selector yields null, the check below skips point computation and
                        // the tuple carries null for both the point and the plan.
                        plan = await planSelectorVM.ChoosePlanAsync ();
                    } else if ( pois.Any () ) {
                        plan = await LazySerialization.GetAsync<PlanModel> ( pois.First ().IdPlan, null );
                    }
                }
                if ( plan != null ) {
                    // This is the previous reserve's point on the chosen plan, and the new
                    // coordinates are derived from its position.
                    PositionnableItemModel initPoi = await ReservesAccessor.GetPoiByReserveAndPlanAsync ( initReserve.Id , plan.Id );
                    // If reading the plan size or the first computation throws, the overload
                    // without a width is tried instead, so a point is still produced.
                    try {
                        Size size = await plan.GetPlanSizeAsync ().NoSync ();
                        newPoint = PendingReserveHelper.GetNextCoordinates ( await initPoi.GetPositionAsync () , size.Width );
                    } catch {
                        //we don't have size, still try to create the poi
                        newPoint = PendingReserveHelper.GetNextCoordinates ( await initPoi.GetPositionAsync () );
                    }
                }
                // The tuple holds the new reserve, its point or null, and the plan used, which may
                // have been picked here.
                return new Tuple<ReserveModelBase , Point? , PlanModel> ( newReserve , newPoint , plan );
            }
            return null;
        }

        public override async Task<IEnumerable<ItemsToNumber>> GetReservesToComputeAsync ( SiteModel chantier , CancellationToken ct = default ( CancellationToken ) ) {
            // The root zone is queried, which covers the reserves under it in the zone lookup of
            // GetReservesAsync.
            ZoneModel rootZone = await chantier.GetRootZoneAsync ();
            IEnumerable<ReserveModelBase> reserves = await GetReservesAsync ( chantier , rootZone , ct );
            // A single group with null keys is returned, holding the reserves whose suffix equals
            // the temporary suffix and whose ActionFlag is ToUpdate.
            return new List<ItemsToNumber> {
                new ItemsToNumber ( null , null , reserves.Where ( reserve => reserve.Suffixe.Equals ( Numerotation.TemporarySuffixe ) && reserve.ActionFlag == CouchDB.Document.ActionFlag.ToUpdate ) )
            };
        }

        /// <summary>
        /// The id is ignored: numbering uses the site-wide counter.
        /// </summary>
        public override async Task<int> GetCurrentNumberAsync ( SiteModel chantier , string id = null ) {
            // This only reads the counter; nothing is saved.
            Numerotation numerotation = await chantier.GetNumerotationChantierAsync ();
            return numerotation.GetCurrentNumber ();
        }

        /// <summary>
        /// The counter is saved right after the increment, so each returned number is persisted
        /// before the caller uses it.
        /// </summary>
        public override async Task<int> IncrementCurrentNumberAsync ( SiteModel chantier , string id = null ) {
            Numerotation numerotation = await chantier.GetNumerotationChantierAsync ();
            int res = numerotation.IncrementCurrentNumber ();
            await numerotation.Save ();
            return res;
        }

        /// <summary>
        /// This mirrors the increment: the counter goes down by one, is saved, and the new value is
        /// returned.
        /// </summary>
        public override async Task<int> DecrementCurrentNumberAsync ( SiteModel chantier , string id = null ) {
            Numerotation numerotation = await chantier.GetNumerotationChantierAsync ();
            int res = numerotation.DecrementCurrentNumber ();
            await numerotation.Save ();
            return res;
        }
    }
}
