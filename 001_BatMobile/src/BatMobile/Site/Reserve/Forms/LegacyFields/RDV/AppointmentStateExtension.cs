/*
 * Maps each appointment state to its display label and to the text, background, pressed-state and
 * border colours, as extension methods on the enum. Each method is a switch whose default arm
 * covers every state not named in it, so the same state can fall to different arms in different
 * methods. The DefaultAppColor branches read the application resources at call time, so they need
 * Application.Current to be set and a Color stored under that key.
 */
using BatMobile.Site.Models;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.RDV
{
    public static class AppointmentStateExtension
    {
        public static string GetLabel(this AppointmentStateEnum appointmentState)
        {
            switch (appointmentState)
            {
                case AppointmentStateEnum.Waiting:
                    return Wording.Business.pendingClient;
                case AppointmentStateEnum.ClientRefused:
                    return Wording.Business.clientRefused;
                // The default covers ClientAccepted and any other value not named above, so an
                // unexpected state is labelled as accepted.
                default:
                    return Wording.Business.clientAccepted;
            }
        }

        public static Color GetTextColor(this AppointmentStateEnum appointmentState)
        {
            switch (appointmentState)
            {
                case AppointmentStateEnum.ClientAccepted:
                    return Color.White;
                case AppointmentStateEnum.ClientRefused:
                    return Color.Red;
                // Waiting and any other unnamed state take the app colour, which is read from
                // resources and cast to Color.
                default:
                    return (Color)Application.Current.Resources["DefaultAppColor"];
            }
        }

        public static Color GetBackgroundColor(this AppointmentStateEnum appointmentState)
        {
            switch (appointmentState)
            {
                case AppointmentStateEnum.ClientAccepted:
                    return Color.Green;
                default:
                    return Color.White;
            }
        }

        /// <summary>
        /// The pressed colours swap the accepted pair: green text on white while pressed, against
        /// white on green normally.
        /// </summary>
        public static Color GetClickTextColor(this AppointmentStateEnum appointmentState)
        {
            switch (appointmentState)
            {
                case AppointmentStateEnum.ClientAccepted:
                    return Color.Green;
                default:
                    return Color.White;
            }
        }

        public static Color GetClickBackgroundColor(this AppointmentStateEnum appointmentState)
        {
            switch (appointmentState)
            {
                // Pressed background for an accepted state is white, matching the green pressed
                // text above.
                case AppointmentStateEnum.ClientAccepted:
                    return Color.White;
                case AppointmentStateEnum.ClientRefused:
                    return Color.Red;
                default:
                    return (Color)Application.Current.Resources["DefaultAppColor"];
            }
        }

        public static Color GetBorderColor(this AppointmentStateEnum appointmentState)
        {
            switch (appointmentState)
            {
                // Only the border gives refused and accepted their own colours; every other state
                // shares the app colour.
                case AppointmentStateEnum.ClientRefused:
                    return Color.Red;
                case AppointmentStateEnum.ClientAccepted:
                    return Color.Green;
                default:
                    return (Color)Application.Current.Resources["DefaultAppColor"];
            }
        }
    }
}
