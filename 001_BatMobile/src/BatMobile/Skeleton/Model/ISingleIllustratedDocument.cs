namespace BatMobile.Skeleton.Model
{
    /// <summary>
    /// Document holding a single photo.
    /// </summary>
    public interface ISingleIllustratedDocument : IIllustrated
    {
        PieceJointe Photo { get; }
    }
}
