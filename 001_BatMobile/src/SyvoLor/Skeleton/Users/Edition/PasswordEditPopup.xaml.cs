using System.Collections.Generic;
using SyvoLor.Forms.Core.Enums;
using SyvoLor.Forms.Core.Models.Recipe;
using SyvoLor.Forms.Core.Models.Recipe.Workflow;
using SyvoLor.Forms.Core.Service.Recipes;
using SyvoLor.Forms.Core.Service.Recipes.Executor;
using SyvoLor.Forms.Core.Service.User;
using SyvoLor.Forms.Core.UoD;
using SyvoLor.Forms.Core.Utility;
using SyvoLor.Forms.Core.Validation;
using SyvoLor.Skeleton.ViewTreeObjects.Interfaces;
using SyvoLor.Skeleton.ViewTreeObjects.PopupPages;
using SyvoLor.Skeleton.ViewTreeObjects.ViewCells;
using SyvoLor.Skeleton.ViewTreeObjects.Views;
using SyvoLor.SDK.Controls;
using SyvoLor.SDK.Logger;
using SyvoLor.SDK.Style.Theme;
using SyvoLor.Skeleton.Services;
using SyvoLor.Skeleton.Users.Authentication;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyvoLor.Skeleton.Users.Edition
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
