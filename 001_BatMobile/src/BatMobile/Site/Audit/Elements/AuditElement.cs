/*
 * Stores an audit element's position in the plan's own coordinates and converts it to and from
 * displayed coordinates using the plan's transformation matrix. Setting a position loads the plan
 * by IdPlan, inverts its matrix and saves the result in PositionX and PositionY. Reading applies
 * the matrix forward, so the two calls undo each other while the matrix is unchanged. When the
 * plan or its ReservesPlan is missing, the identity matrix is used and coordinates pass through as
 * they are. Out-of-plan status combines the stored IsOutOfPlan flag with the bounds result
 * reported by PointTools.
 */
#region

using System;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.SDK.Utils;
using BatMobile.Site.Audit.Elements.Resolver;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using SkiaSharp;
using Xamarin.Forms;

#endregion

namespace BatMobile.Site.Audit.Elements
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable]
    public class AuditElement : AuditElementBase
    {
        public AuditElement()
        {
        }

        public AuditElement(
            string idRoot,
            string id,
            int number,
            string auditModuleId,
            string auditId,
            string idPlan,
            string formTemplateId) : base(
            idRoot, id, number, auditModuleId, auditId, idPlan, formTemplateId)
        {
        }

        public override async Task SetPositionAsync(Point? position, bool setLocalisation = true)
        {
            // A null position marks the element as outside the plan and leaves the previously
            // stored coordinates untouched.
            IsOutOfPlan = !position.HasValue;
            if(position.HasValue)
            {
                PlanModel plan = await LazySerialization.GetAsync<PlanModel>(IdPlan, null).NoSync();
                SKMatrix matrix = plan?.ReservesPlan?.TransformationMatrix ?? SKMatrix.MakeIdentity();

                (Point transformedPosition, bool isOutOfPlan) =
                    PointTools.TransformedPosition(position.Value, matrix.Inverted());
                // The out-of-plan result of this transform is not kept here; GetIsOutOfPlan
                // recomputes it later from the stored coordinates.
                PositionX = transformedPosition.X;
                PositionY = transformedPosition.Y;
            }
        }

        public override async Task<Point> GetPositionAsync()
        {
            PlanModel plan = await LazySerialization.GetAsync<PlanModel>(IdPlan, null).NoSync();
            SKMatrix matrix = plan?.ReservesPlan?.TransformationMatrix ?? SKMatrix.MakeIdentity();

            (Point transformedPosition, bool _) =
                PointTools.TransformedPosition(new Point(PositionX, PositionY), matrix);
            return transformedPosition;
        }

        public override T Accept<T>(IAuditElementResolver<T> resolver)
        {
            return resolver.Resolve(this);
        }

        public override void Clone(AuditElementBase src)
        {
            base.Clone(src);
            // Position fields and the flag are copied only when the source is also an
            // AuditElement; any other source gets just the base class copy.
            if(src is AuditElement elementSrc)
            {
                PositionX = elementSrc.PositionX;
                PositionY = elementSrc.PositionY;
                IsOutOfPlan = elementSrc.IsOutOfPlan;
            }
        }

        public override AuditElementBase Copy()
        {
            // The copy gets a freshly generated id for this type while keeping the root, number,
            // module, audit, plan and form template ids of this element.
            var copyElement = new AuditElement(IdRoot, IdFactory.CreateId(typeof(AuditElement)), Number, AuditModuleId, AuditId, IdPlan, AuditFormTemplateId);
            copyElement.Copy(this);
            return copyElement;
        }

        public override async Task<bool> GetIsOutOfPlanAsync()
        {
            PlanModel plan = await LazySerialization.GetAsync<PlanModel>(IdPlan, null).NoSync();
            return GetIsOutOfPlan(plan);
        }

        public override bool GetIsOutOfPlan(PlanModel plan)
        {
            SKMatrix matrix = plan?.ReservesPlan?.TransformationMatrix ?? SKMatrix.MakeIdentity();

            (_, bool isOutOfPlan) = PointTools.TransformedPosition(new Point(PositionX, PositionY), matrix);
            // Either source is enough: a stored flag of true reports the element as out of plan
            // even when its coordinates fall inside the plan.
            return isOutOfPlan || IsOutOfPlan;
        }
    }
}
