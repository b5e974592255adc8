/*
 * Defines a serializable control point with a name and a weight, where the weight defaults to 1
 * and the name is kept non-null.
 */
using System;
using System.Runtime.Serialization;

namespace BatMobile.Referentiel.GrillesCotation.PointsControle
{
    [Serializable]
    public class PointControle : IPonderable
    {
        protected static readonly int DefaultPonderation = 1;

        public string Id { get; set; }

        public string Nom { get; set; }

        public double Ponderation { get; set; }

        public PointControle()
        {
            Nom = string.Empty;
            Ponderation = DefaultPonderation;
        }

        public PointControle(string id)
        {
            Id = id;
            Nom = string.Empty;
            Ponderation = DefaultPonderation;
        }

        /// <summary>
        /// Copies name and weight but not Id, so the copy starts with a null Id.
        /// </summary>
        public PointControle(PointControle pointControle)
        {
            Nom = pointControle.Nom;
            Ponderation = pointControle.Ponderation;
        }

        /// <summary>
        /// Restores the non-null name after deserialization, because data without Nom would
        /// otherwise leave it null.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            Nom = Nom ?? string.Empty;
        }
    }
}
