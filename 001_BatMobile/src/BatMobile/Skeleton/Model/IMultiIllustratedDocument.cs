using System.Collections.Generic;

namespace BatMobile.Skeleton.Model
{
    /// <summary>
    /// Document holding a list of photos.
    /// </summary>
    public interface IMultiIllustratedDocument : IIllustrated
    {
        List<PieceJointe> Photos { get; }
    }
}
