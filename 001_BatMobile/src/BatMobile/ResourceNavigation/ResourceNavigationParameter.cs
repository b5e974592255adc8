/*
 * Carries a ResourceNavigator, fixed at construction, through navigation as an
 * INavigationParameter.
 */
namespace BatMobile.ResourceNavigation
{
    using Navigators;
    using Skeleton.Navigation;

    public class ResourceNavigationParameter : INavigationParameter
    {
        public ResourceNavigator ResourceNavigator { get; }

        public ResourceNavigationParameter(ResourceNavigator resourceNav)
        {
            this.ResourceNavigator = resourceNav;
        }
    }
}
