/*
 * Holds a target and an item as untyped objects, set by the constructor and changeable afterwards.
 */
namespace BatMobile.Site.GrillesCotation
{
    public class LinkItemAction
    {
        public object Target { get; set; }
        public object Item { get; set; }
        public LinkItemAction(object target, object item)
        {
            this.Target = target;
            this.Item = item;
        }
    }
}
