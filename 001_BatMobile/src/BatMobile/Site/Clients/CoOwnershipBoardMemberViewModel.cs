/*
 * View model for a co-ownership board member. Its status is always the co-ownership member status,
 * and Copy reuses the base view model copy and refresh.
 */
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.SDK.Utils;

namespace BatMobile.Site.Clients
{
    public class CoOwnershipBoardMemberViewModel : ClientViewModelBase, ICopyable<CoOwnershipBoardMemberViewModel>
    {
        /// <summary>
        /// Null when Model is not a CoOwnershipBoardMember, because of the "as" cast.
        /// </summary>
        public CoOwnershipBoardMember CoOwnershipBoardMemberModel { get { return Model as CoOwnershipBoardMember; } }

        public override ContactStatus Status
        {
            get { return ContactStatus.CoOwnershipMember; }
        }

        public CoOwnershipBoardMemberViewModel(CoOwnershipBoardMember model) : base(model) { }

        public void Copy(CoOwnershipBoardMemberViewModel client)
        {
            base.Copy(client);
        }
    }
}
