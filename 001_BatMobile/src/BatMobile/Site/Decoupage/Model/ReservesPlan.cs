using System;
using System.Runtime.Serialization;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using Newtonsoft.Json;
using BatMobile.SDK.Utils;
using SkiaSharp;

namespace BatMobile.Site.Decoupage.Model
{
    /// <summary>
    /// A reserves plan, placed on a parent <see cref="PlanModel"/>.
    /// </summary>
    [Serializable]
    public class ReservesPlan
    {
        /// <summary>
        /// The root identifier.
        /// </summary>
        [JsonProperty(nameof(IdRoot))]
        protected string IdRoot { get; set; }

        /// <summary>
        /// The <see cref="PlanModel"/> identifier.
        /// </summary>
        [JsonProperty(nameof(IdPlan))]
        private string IdPlan { get; set; }
        /// <summary>
        /// The transformation matrix that translate and scale that ReservesPlan, this use the interne coordonate .
        /// </summary>
        public SKMatrix TransformationMatrix {get;set;}
        /// <summary>
        /// The absolute transformation matrix that is equale to TransformationMatrix * ParentTransformationMatrix convenient matrix.
        /// </summary>
        public SKMatrix AbsoluteTransformationMatrix { get; set; }

        /// <summary>
        /// Gets or sets the picture atached to the plan.
        /// </summary>
        /// <value>
        /// The photo.
        /// </value>
        [JsonProperty] public PieceJointe Photo { get; set; }

        /// <summary>
        /// The plan scale.
        /// Planscale is usefull to get the real dimension of the plan.
        /// </summary>
        public double PlanScale { get; set; }

        /// <summary>
        /// Gets or sets the real lenght of the plan.
        /// RealLenght is the longest dimmension of the Plan in the position it has been dralwn.
        /// </summary>
        /// <value>
        /// The real lenght of the plan in mm.
        /// </value>
        public double RealLenght { get; set; }

        /// <summary>
        /// Gets or sets the width of the plan in mm.
        /// </summary>
        public double PlanWidth { get; set; }
        /// <summary>
        /// Gets or sets the height of the plan in mm.
        /// </summary>
        public double PlanHeight { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="ReservesPlan"/> class.
        /// </summary>
        public ReservesPlan()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReservesPlan"/> class.
        /// </summary>
        /// <param name="idRoot">The root identifier.</param>
        /// <param name="idPlan">The identifier of the parent <see cref="PlanModel"/>.</param>
        public ReservesPlan(string idRoot, string idPlan)
        {
            // The parent plan is found later only through this identifier, so a null or unknown
            // value makes GetPlanParentAsync unable to resolve the parent.
            this.IdRoot = idRoot;
            this.IdPlan = idPlan;
            // A new plan starts with an empty attachment so that Photo is never null before
            // anything is attached.
            this.Photo = new PieceJointe();
        }

        /// <summary>
        /// Gets the parent plan.
        /// </summary>
        /// <returns>The <see cref="PlanModel"/>.</returns>
        public async System.Threading.Tasks.Task<PlanModel> GetPlanParentAsync()
        {
            // The parent is loaded by identifier on demand rather than stored in this object, so
            // each call goes through LazySerialization.
            return await LazySerialization.GetAsync<PlanModel>(this.IdPlan, null);
        }

        /// <summary>
        /// Called when this instance is deserialized.
        /// </summary>
        /// <param name="c">C.</param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            // Data saved without a photo deserializes with a null Photo; this restores the same
            // non-null rule the constructor keeps.
            this.Photo = this.Photo ?? new PieceJointe();

            // The matrices carry no JsonProperty, so after deserialization they can be all zero;
            // an all-zero matrix would collapse every point, so it is replaced by identity.
            this.TransformationMatrix = this.TransformationMatrix.IsZero() ? SKMatrix.MakeIdentity() : this.TransformationMatrix;
            // Same rule for the absolute matrix: an all-zero value becomes identity, meaning no
            // translation and a scale of 1.
            this.AbsoluteTransformationMatrix = this.AbsoluteTransformationMatrix.IsZero() ? SKMatrix.MakeIdentity() : this.AbsoluteTransformationMatrix;
        }

    }

}
