/*
 * Chooses a tile's DataTemplate from the runtime type of its view model; the three templates are
 * settable properties, so they can be assigned from XAML.
 */
using Xamarin.Forms;

namespace BatMobile.Modules.Tiles
{
    public class ModuleTileTemplateSelector: DataTemplateSelector
    {
        public DataTemplate StandardTileTemplate { get; set; }

        public DataTemplate CompletableTileTemplate { get; set; }

        public DataTemplate ExpandableTileTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The checks run in order and the first match wins; null or any other item falls
            // through to StandardTileTemplate.
            if (item is ApplicationModuleCompletableTileViewModel) return CompletableTileTemplate;
            else if (item is ApplicationModuleExpandableTileViewModel) return ExpandableTileTemplate;
            else return StandardTileTemplate;
        }
    }
}
