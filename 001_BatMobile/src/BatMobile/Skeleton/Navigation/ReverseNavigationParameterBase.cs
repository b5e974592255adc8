/*
 * Abstract base for navigation parameters that carry a settable NotificationInfos, used to run a
 * notification action; its constructor is protected, so only derived types create instances.
 */
using BatMobile.SDK.Controls.Notification;
using Newtonsoft.Json;

namespace BatMobile.Skeleton.Navigation
{
    public abstract class ReverseNavigationParameterBase : INavigationParameter
    {
        #region Constructors

        /// <inheritdoc />
        protected ReverseNavigationParameterBase()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Notitification infos to execute notification action
        /// </summary>
        public NotificationInfos NotificationInfos { get; set; }

        #endregion
    }
}
