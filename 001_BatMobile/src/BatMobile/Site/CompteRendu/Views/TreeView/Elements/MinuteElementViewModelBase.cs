/*
 * Shared base for tree view node view models. It wraps a minute element, exposes the element's
 * fields as bindable properties and asks the owning tree to insert new nodes through an event.
 * Setters write to the wrapped element and then notify the computed properties that depend on it.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using BatMobile.Site.CompteRendu.Elements;
using SolbeRia.XForms.SDK.Controls.Buttons.DropDown;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Elements {
	public abstract class MinuteElementViewModelBase : ObservableObject {
		protected bool _isSelected;
		protected SiteMinuteInfos _minuteInfos;

		public MinuteElementBase Element { get; protected set; }
		public ObservableCollection<DropDownItem> SecondaryOptions { get; set; }
		public string Id => Element.Id;

		public int ReportNumber {
			get => Element.ReportNumber;
			set {
				Element.ReportNumber = value;
				OnPropertyChanged(nameof(ReportNumber));
				// IsNew is computed from ReportNumber, so it has to be notified again whenever the
				// number changes.
				OnPropertyChanged(nameof(IsNew));
			}
		}

		public string Content {
			get => Element.Content;
			set {
				Element.Content = value;
				OnPropertyChanged(nameof(Content));
				OnPropertyChanged(nameof(IsContentEmpty));
			}
		}

		public bool IsSelected {
			get => _isSelected;
			set {
				_isSelected = value;
				OnPropertyChanged(nameof(IsSelected));
			}
		}

		/// <summary>
		/// True when the element's report number equals the minute info's, for example when both
		/// are 4.
		/// </summary>
		public bool IsNew => _minuteInfos.ReportNumber == ReportNumber;
		public bool IsContentEmpty => string.IsNullOrEmpty(Content);

		public MinuteElementViewModelBase(MinuteElementBase element, SiteMinuteInfos minuteInfos) {
			Element = element;
			SecondaryOptions = new ObservableCollection<DropDownItem>();
			_minuteInfos = minuteInfos;
		}

		public event EventHandler<TreeViewInsertionEventArgs> RequestInsertion;

		protected void InsertElement(TreeViewInsertionType type) {
			// If nothing has subscribed, the request is dropped without effect.
			RequestInsertion?.Invoke(this, new TreeViewInsertionEventArgs {Type = type});
		}

		/// <summary>
		/// Goes through the ReportNumber and Content setters so bound views are notified.
		/// IsShownInPlanning is written straight to the element and raises no notification.
		/// </summary>
		public virtual async Task Copy(MinuteElementBase from) {
			ReportNumber = from.ReportNumber;
			Content = from.Content;
			Element.IsShownInPlanning = from.IsShownInPlanning;
		}
	}
}
