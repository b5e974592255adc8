/*
 * Code-behind for a compiled XAML field template that loads its markup and exposes a shared
 * default date.
 */
using System;
using BatMobile.SDK.Loc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.DateButoir
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DateButoirFieldTemplate : FieldTemplateBase {
		/// <summary>
		/// Public, static and not readonly, so reassigning it changes the value for every instance.
		/// </summary>
		public static DateTime? DefaultDateTime = Skeleton.ApplicationServices.NO_DATE_SELECTED;

        public DateButoirFieldTemplate()
		{
			InitializeComponent();
		}
	}
}
