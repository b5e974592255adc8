/*
 * Picks the list-cell template for a comment: a CommentViewModel whose author username equals the
 * session user's key gets UserCommentTemplate, any other CommentViewModel gets
 * OtherCommentTemplate, and items of any other type get null.
 */
using static BatMobile.Skeleton.ApplicationServices;
using BatMobile.Skeleton;
using Xamarin.Forms;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Reserve.FormTabs.Comments
{
    public class CommentTemplateSelector : DataTemplateSelector
    {
        public DataTemplate UserCommentTemplate { get; set; }
        public DataTemplate OtherCommentTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is CommentViewModel vm)
            {
                // The comparison is exact and case-sensitive, so a key that differs only in letter
                // case selects OtherCommentTemplate.
                if (vm.Comment.Username.Equals(Session.CurrentUser.UserKey))
                {
                    return UserCommentTemplate;
                }
                else
                {
                    return OtherCommentTemplate;
                }
            }

            return null;
        }
    }
}
