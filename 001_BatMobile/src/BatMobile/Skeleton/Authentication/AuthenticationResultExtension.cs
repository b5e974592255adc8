/*
 * Turns AuthenticationResult flag values into decisions and localized text. IsEligibleToLocalAuth
 * tells whether a result may fall back to local login. ToSingleMessageAsync maps one exact value
 * to its message. ToMultiMessageAsync splits a combined value into its set flags and joins their
 * messages with spaces.
 */
using BatMobile.Skeleton.Save;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Skeleton.Authentication
{
    public static class AuthenticationResultExtension
    {
        /// <summary>
        /// True only when none of Success, ForbiddenSpace, SlotRequestError or
        /// NoSlotAvailableForDevice is set. A plain Fail qualifies, but a Fail combined with
        /// ForbiddenSpace does not.
        /// </summary>
        public static bool IsEligibleToLocalAuth(this AuthenticationResult authResult) => !authResult.HasFlag(AuthenticationResult.Success) &&
                                                                                          !authResult.HasFlag(AuthenticationResult.ForbiddenSpace) &&
                                                                                          !authResult.HasFlag(AuthenticationResult.SlotRequestError) &&
                                                                                          !authResult.HasFlag(AuthenticationResult.NoSlotAvailableForDevice);

        public static async Task<string> ToSingleMessageAsync(this AuthenticationResult au)
        {
            // Matches exact values only. A combined value such as Fail|SSLTrustFailure has no case
            // and falls to the default wrong-password text; use ToMultiMessageAsync for those.
            switch (au)
            {
                case AuthenticationResult.None:
                    return string.Empty;
                case AuthenticationResult.Fail:
                    return Wording.Skeleton.wrongPW;
                case AuthenticationResult.Success:
                case AuthenticationResult.LocalSuccess:
                    return Wording.Skeleton.accessGranted;
                case AuthenticationResult.NoConnectionNoLocalUser:
                    return Wording.Skeleton.noInternetConnection;
                case AuthenticationResult.UnauthorizedUserType:
                    return Wording.Skeleton.unauthorizedUserType;
                case AuthenticationResult.UnknownError:
                    return Wording.Skeleton.unknownAuthError;
                case AuthenticationResult.SSLTrustFailure:
                    return Wording.Skeleton.sslError;
                case AuthenticationResult.ServerStateOffError:
                    // The text comes from the stored server state. With no stored state or no
                    // Info, the message is empty.
                    var raw = await LazySerialization.GetAsync<SerializedServerState>(SerializedServerState.ID);
                    SerializedServerState state = raw;
                    return state?.Info ?? string.Empty;
                case AuthenticationResult.ExpiredSession:
                    return Wording.Skeleton.expiredSession;
                case AuthenticationResult.UserAccountNotFullySetUp:
                    return Wording.Skeleton.userAccountNotFullySetUp;
                case AuthenticationResult.ForbiddenSpace:
                    return Wording.Business.currentSpaceNotAvailableMessage;
                case AuthenticationResult.UserAccountTemporarilyDisabled:
                    return Wording.Skeleton.userAccountTemporarilyDisabled;
                case AuthenticationResult.NoSlotAvailableForDevice:
                    return Wording.Business.authErrorNoSlotAvailable;
                case AuthenticationResult.SlotRequestError:
                    return Wording.Business.authErrorSlotRequest;
                default:
                    return Wording.Skeleton.wrongPW;
            }
        }


        public static async Task<string> ToMultiMessageAsync(this AuthenticationResult au)
        {
            string result = string.Empty;
            // Values are visited in Enum.GetValues order, sorted by underlying value, so the
            // joined messages always come in the same order whatever order the flags were set in.
            foreach (AuthenticationResult enumValue in Enum.GetValues(typeof(AuthenticationResult)).Cast<AuthenticationResult>())
            {
                // A value counts only when all of its bits are present in au, so a multi-bit
                // member is included only when the whole combination is set.
                if ((au & enumValue) == enumValue)
                {
                    if (!string.IsNullOrEmpty(result))
                    {
                        result += " ";
                    }
                    result += await ToSingleMessageAsync(enumValue);
                }
            }
            return result;
        }
    }
}
