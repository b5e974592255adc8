/*
 * Builds the state for picking an audit element type. Each given AuditFormType is wrapped in its
 * own item view model inside an observable collection, next to the colour used to show the
 * element.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BatMobile.FormTemplates.Audit;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.Site.Audit.Elements.Copy
{
	public class AuditElementTypeSelectorViewModel: ObservableObject
	{
		public ObservableCollection<AuditElementTypeItemViewModel> TypeItems { get; private set; }
		public Color ElementColor { get; private set; }

		public AuditElementTypeSelectorViewModel (IEnumerable<AuditFormType> types, Color elementColor)
		{
			TypeItems = new ObservableCollection<AuditElementTypeItemViewModel> (types.Select (t => new AuditElementTypeItemViewModel (t)));
			ElementColor = elementColor;
		}
	}
}
