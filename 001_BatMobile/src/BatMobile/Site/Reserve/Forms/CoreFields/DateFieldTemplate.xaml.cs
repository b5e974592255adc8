/*
 * Builds a FieldTemplateBase view from its XAML markup, which is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.Forms.CoreFields {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DateFieldTemplate : FieldTemplateBase {
		public DateFieldTemplate() {
			// Loads the XAML-defined content; without this call the template has no content.
			this.InitializeComponent();
		}
	}
}
