/*
 * Gives co-ownership board members value-style cloning and copying. Clone builds a new instance
 * with the same Id and copies every field through the ClientBase copy.
 */
using Newtonsoft.Json;
using BatMobile.SDK.Utils;

namespace BatMobile.Site.Clients
{
    public partial class CoOwnershipBoardMember : ClientBase, ICloneable<CoOwnershipBoardMember>, ICopyable<CoOwnershipBoardMember>
    {
        public CoOwnershipBoardMember() { }

        public CoOwnershipBoardMember(string id) : base(id) { }

        /// <summary>
        /// The clone keeps the same Id, so it stands for the same contact and can be edited without
        /// touching this instance.
        /// </summary>
        public CoOwnershipBoardMember Clone()
        {
            CoOwnershipBoardMember placeOfResidence = new CoOwnershipBoardMember(Id);
            placeOfResidence.Copy(this);
            return placeOfResidence;
        }

        public void Copy(CoOwnershipBoardMember otherClient)
        {
            base.Copy(otherClient);
        }
    }
}
