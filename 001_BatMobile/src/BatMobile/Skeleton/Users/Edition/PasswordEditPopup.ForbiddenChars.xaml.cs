/*
 * Adds to the password edit popup a fixed set of eight characters, held in one static field.
 */
using System.Collections.Generic;
using BatMobile.SDK.Controls;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Skeleton.Users.Edition
{
    /// <summary>
    ///  Popup for editting password(s)
    /// </summary>
    public partial class PasswordEditPopup : TemplatedPopupPage
    {
        #region Private static members

        /// <summary>
        /// Static readonly, so every popup instance shares one set; a HashSet gives constant-time
        /// membership checks, though its contents could still be changed.
        /// </summary>
        private static readonly HashSet<char> _forbiddenChars = new HashSet<char>
        {
            '™',
            '¨',
            '®',
            '¶',
            'π',
            'Π',
            '©',
            'Δ',
        };

        #endregion
    }
}
