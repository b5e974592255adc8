using System;
using Xamarin.Forms;

namespace BatMobile.Site.Plan.PendingArrows
{
    /// <summary>
    /// Geometry for an arrow between two points, shortened at both ends by an offset the caller
    /// gives.
    /// </summary>
    public static class PendingReservesArrowsService
    {
        /// <summary>
        /// Sideways spread on each side of the line, so a head is 8 units wide.
        /// </summary>
        private const double DefaultArrowHeadWidth = 4;
        public const double DefaultArrowHeadHeight = 6;

        public struct ArrowHeadPoints
        {
            /// <summary>
            /// LineVector, NormalVector and both head vectors have unit length. The other fields
            /// are positions.
            /// </summary>
            public Point StartPoint;
            public Point EndPoint;
            public Point LeftHead;
            public Point RightHead;
            public Point LineVector;
            public Point NormalVector;
            public Point RightHeadVector;
            public Point LeftHeadVector;
        }

        /// <summary>
        /// Récupère les points de début et de fin de la flèche ainsi que ses vecteurs.
        /// </summary>
        public static ArrowHeadPoints GetArrowHeadPositions(Point fromPosition, Point toPosition, double offset)
        {
            //Vecteur de direction principale
            Point mainVector = new Point(toPosition.X - fromPosition.X, toPosition.Y - fromPosition.Y);

            //Longueur totale
            double totalLen = fromPosition.Distance(toPosition);

            //Vecteur normalisé (directrion)
            Point directionVector = new Point(mainVector.X / totalLen, mainVector.Y / totalLen);

            //Vecteur normal
            Point normalVector = new Point(-directionVector.Y, directionVector.X);

            // Définition des positions des têtes en arrière de la destination
            double headBase = Math.Min(totalLen * 0.3, DefaultArrowHeadHeight);

            //Distance de la flèche par rapport au départ et a l'arrivée
            Point start = new Point(fromPosition.X + directionVector.X * offset, fromPosition.Y + directionVector.Y * offset);
            // Both ends move inward by the offset. When the points are closer than twice the
            // offset, start lies beyond end.
            Point end = new Point(toPosition.X - directionVector.X * offset, toPosition.Y - directionVector.Y * offset);

            //Position de la base de la flèche (avant la pointe)
            Point headBasePos = new Point(end.X - directionVector.X * headBase, end.Y - directionVector.Y * headBase);

            //Etape "Fixe"
            //Calcul de la position réelle des têtes de flèches
            Point leftHead = new Point(headBasePos.X + normalVector.X * DefaultArrowHeadWidth, headBasePos.Y + normalVector.Y * DefaultArrowHeadWidth);
            // Corners sit 4 units either side of the head base, along the direction turned a
            // quarter turn. The base sits back from end by 30% of the full length, capped at 6: it
            // is 6 from length 20 up and 3 at length 10.
            Point rightHead = new Point(headBasePos.X - normalVector.X * DefaultArrowHeadWidth, headBasePos.Y - normalVector.Y * DefaultArrowHeadWidth);

            //Etape "Fixe"
            //Vecteurs des têtes
            Point leftVector = new Point(leftHead.X - end.X, leftHead.Y - end.Y);
            // Tip to corner is √(6² + 4²) ≈ 7.2 for a base of 6. The sideways 4 keeps it above
            // zero.
            double leftHeadLen = end.Distance(leftHead);
            Point leftHeadVec = new Point(leftVector.X / leftHeadLen, leftVector.Y / leftHeadLen);

            Point rightVector = new Point(rightHead.X - end.X, rightHead.Y - end.Y);
            double rightHeadLen = end.Distance(rightHead);
            Point rightHeadVec = new Point(rightVector.X / rightHeadLen, rightVector.Y / rightHeadLen);

            return new ArrowHeadPoints
            {
                StartPoint = start,
                EndPoint = end,
                LeftHead = leftHead,
                RightHead = rightHead,
                LineVector = directionVector,
                NormalVector = normalVector,
                RightHeadVector = rightHeadVec,
                LeftHeadVector = leftHeadVec
            };
        }
    }
}
