using System.Collections.Generic;
using BatMobile.Forms.Core.Enums;
using BatMobile.Forms.Core.Models.Recipe;
using BatMobile.Forms.Core.Models.Recipe.Workflow;
using BatMobile.Forms.Core.Service.Recipes;
using BatMobile.Forms.Core.Service.Recipes.Executor;
using BatMobile.Forms.Core.Service.User;
using BatMobile.Forms.Core.UoD;
using BatMobile.Forms.Core.Utility;
using BatMobile.Forms.Core.Validation;
using BatMobile.Skeleton.ViewTreeObjects.Interfaces;
using BatMobile.Skeleton.ViewTreeObjects.PopupPages;
using BatMobile.Skeleton.ViewTreeObjects.ViewCells;
using BatMobile.Skeleton.ViewTreeObjects.Views;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Logger;
using BatMobile.SDK.Style.Theme;
using BatMobile.Skeleton.Services;
using BatMobile.Skeleton.Users.Authentication;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Skeleton.Users.Edition
{
    /// <summary>
    ///  Popup for editting password(s)
    /// </summary>
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class PasswordEditPopup : TemplatedPopupPage
    {
        #region Private static members

        /// <summary>
        /// Shared by every popup instance; readonly fixes only the reference, so an Add or Remove
        /// here changes the set for all of them. A HashSet makes each character check constant
        /// time, and a duplicate entry would simply be ignored.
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
