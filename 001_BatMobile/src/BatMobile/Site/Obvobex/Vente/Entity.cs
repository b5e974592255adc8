/*
 * Maps the Entity enum to localized display labels and wraps a value so that its ToString shows
 * that label.
 */
using BatMobile.Wording;

namespace BatMobile.Site.Obvobex.Vente
{
    public static class EntityExtensions
    {
        public static string ValueToString(this Entity entity)
        {
            switch (entity)
            {
                case Entity.SCCV:
                    return Business.sccv;
                case Entity.EURL:
                    return Business.eurl;
                case Entity.SARL:
                    return Business.sarl;
                case Entity.OTHER:
                    return Wording.Skeleton.other;
                default:
                    // Any value other than the four handled members gives an empty label.
                    return string.Empty;
            }
        }
    }

    public class EntityViewModel
    {
        public Entity Entity { get; set; }

        public EntityViewModel(Entity entity)
        {
            Entity = entity;
        }

        public override string ToString()
        {
            // The label comes from ValueToString, so unhandled values display as empty.
            return Entity.ValueToString();
        }
    }
}
