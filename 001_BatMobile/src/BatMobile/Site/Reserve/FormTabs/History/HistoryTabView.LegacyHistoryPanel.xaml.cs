/*
 * Code-behind for the history tab that shows or hides its history stack whenever the form's
 * expanding history panel changes its expanded state. A tap on the form's expand/collapse gesture
 * flips that state. The tap handler only writes IsExpanded, and the stack's visibility is updated
 * in ExpandHistory when the panel reports the change.
 */
using System;
using BatMobile.Site.Global;
using BatMobile.Site.Reserve.FormTabs.History.Base.Entities;
using BatMobile.Site.Reserve.FormTabs.Management;
using BatMobile.Site.Reserve.FormTabs.Management.Base.Entities;
using Plugin.Media.Abstractions;
using SolbeRia.Annotations;
using SolbeRia.PCL.SDK.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.FormTabs.History
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoryTabView : ContentView
    {
        #region Properties

        /// <summary>
        /// Current form view
        /// </summary>
        [NotNull] private readonly ARFormView _form;

        #endregion

        /// <inheritdoc />
        /// <summary>
        /// The constructor method
        /// </summary>
        public HistoryTabView([NotNull] ARFormView form)
        {
            // Stored before the subscriptions because both handlers reach the panel through _form.
            _form = form;

            //Bind components

            InitializeComponent();

            // Subscribed after InitializeComponent, so HistoryStackLayout already exists when a
            // change arrives.
            _form.See().ExpandingPanelHistory.PropertyChanged += ExpandHistory;
            _form.See().ExpandCollapseGesture.Tapped += ExpandCollapseHistoryPanel;
        }

        #region SupportMethods

        /// <summary>
        /// Expand history panel action
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExpandHistory(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other property notifications from the panel are ignored.
            if (e.PropertyName == "IsExpanded")
            {
                HistoryStackLayout.IsVisible = _form.See().ExpandingPanelHistory.IsExpanded;
            }
        }

        /// <summary>
        /// Expand/collapse history panel
        /// </summary>
        /// <param name="sender">tap gesture sender</param>
        /// <param name="e">object</param>
        private void ExpandCollapseHistoryPanel(object sender, EventArgs e)
        {
            // Inverts the current state, so a collapsed panel becomes expanded and an expanded one
            // collapses. The stack is shown or hidden afterwards by ExpandHistory, when the panel
            // reports the change.
            _form.See().ExpandingPanelHistory.IsExpanded = !_form.See().ExpandingPanelHistory.IsExpanded;
        }
        #endregion
    }
}
