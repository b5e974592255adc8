/*
 * Plain data holder with a class name, an id and two blob strings, and no logic.
 */
namespace BatMobile.Database.Accessors
{
    public class ClassAttachment 
    {
        public string ClassName { get; set; }
        public string Id { get; set; }
        public string PhotoBlob { get; set; }
        public string PhotosBlob { get; set; }
    }
}
