/*
 * A serializable comment record holding text, an author username and a date. Copy overwrites all
 * three fields in place from another instance.
 */
using System;

namespace BatMobile.Site.Reserve.Comments
{
    [Serializable]
    public class Comment
    {
        public string Text { get; set; }
        public string Username { get; set; }
        public DateTime Date { get; set; }

        public Comment()
        {

        }

        public Comment(string text, string username, DateTime date)
        {
            Text = text;
            Username = username;
            Date = date;
        }

        public void Copy(Comment comment)
        {
            Text = comment.Text;
            Username = comment.Username;
            Date = comment.Date;
        }
    }
}
