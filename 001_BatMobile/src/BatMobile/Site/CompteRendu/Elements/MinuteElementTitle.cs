using BatMobile.Skeleton.Save;

namespace BatMobile.Site.CompteRendu.Elements
{
    [System.Serializable]
    public class MinuteElementTitle : MinuteElementBase
    {
        public MinuteElementTitle()
        {
        }
        
        public MinuteElementTitle(string id, int reportNumber) : base(id, reportNumber)
        {
        }
        
        public MinuteElementTitle(string id, MinuteElementTitle title) : base (id, title)
        {
        }

        /// <summary>
        /// A title has no fields of its own, so cloning copies only the base fields.
        /// </summary>
        public override MinuteElementBase Clone(bool keepId = true)
            => new MinuteElementTitle(keepId ? Id : IdFactory.CreateId(typeof(MinuteElementTitle)), this);
    }
}
