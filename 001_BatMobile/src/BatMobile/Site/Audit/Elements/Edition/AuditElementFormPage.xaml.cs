/*
 * Whenever the view model raises EditedAuditElementChanged, the page switches its tab control back
 * to the first tab. The handler is subscribed through a WeakEventHandler when the page is built
 * and unsubscribed in IsPopping, but only if the binding context is still an
 * AuditElementFormViewModel.
 */
using BatMobile.Skeleton.Framework;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Audit.Elements.Edition
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditElementFormPage : PageSkeleton
    {
        /// <summary>
        /// Held in a field so IsPopping removes the same Handler delegate that the constructor
        /// added.
        /// </summary>
        private readonly WeakEventHandler<EventArgs> _editedAuditElementHandler;

        public AuditElementFormPage(AuditElementFormViewModel vm) : base(vm)
        {
            _editedAuditElementHandler = new WeakEventHandler<EventArgs>(EditedAuditElementChanged);

            vm.EditedAuditElementChanged += _editedAuditElementHandler.Handler;
            
            this.InitializeComponent();
        }

        private async void EditedAuditElementChanged(object sender, EventArgs e)
        {
            // First() needs at least one tab item. Because this is async void, the view model
            // raising the event does not wait for the tab switch.
            await this.tabs.ChangeTab(this.tabs.TabbedPageItems.First());
        }

        public override void IsPopping()
        {
            if (this.BindingContext is AuditElementFormViewModel vm)
            {
                vm.EditedAuditElementChanged -= _editedAuditElementHandler.Handler;
            }

            base.IsPopping();
        }
    }
}
