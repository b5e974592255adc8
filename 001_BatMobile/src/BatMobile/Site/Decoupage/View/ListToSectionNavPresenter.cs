using Xamarin.Forms;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SolbeRia.XForms.SDK.Controls;
using System.Windows.Input;
using BatMobile.Site.Decoupage.Model;
using System.Threading.Tasks;
using BatMobile.Site.Audit.Elements.ElementsList;
using BatMobile.Site.Audit.Elements;
using System.Windows;
using BatMobile.SkeletonImpl.Users;
using BatMobile.Skeleton.Edition;
using BatMobile.Modules;
using BatMobile.Site.Decoupage.Tile;

namespace BatMobile.Site.Decoupage.View
{
	/// <summary>
	/// List to navigate to the passed section
	/// </summary>
	public class ListToSectionNavPresenter : IListAltViewNavPresenter
	{
		#region Properties

		/// <summary>
		/// The site
		/// </summary>
		SiteModel _site;
		/// <summary>
		/// How reserves are accessed
		/// </summary>
		IAccessService _accessService;
		/// <summary>
		/// Tells how tiles should be built
		/// </summary>
		IDecoupageResolver<DecoupageBaseTileViewModel> _tileFactory;
		/// <summary>
		/// Section to navigate to
		/// </summary>
		SectionBaseModel _currentSection;

		#endregion

		#region Implementations : IListAltViewNavPresenter

		/// <summary>
		/// The icon to display for this action
		/// </summary>
		public string Icon
		{
			get
			{
				// The glyph is drawn with the FontAwesome Light font set by FontType.
				return '\uE196'.ToString();
			}
		}

		/// <summary>
		/// The command to execute to switch between views
		/// </summary>
		public ICommand SwitchToAltViewCommand { get; private set; }

		/// <summary>
		/// Which font icon to use
		/// </summary>
		public FontAwesomeTypes FontType { get; } = FontAwesomeTypes.Light;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ListToSectionNavPresenter" /> class
		/// </summary>
		/// <param name="site">The site</param>
		/// <param name="accessService">Access service</param>
		/// <param name="tileFactory">Tile factory</param>
		/// <param name="part">Destination section</param>
		public ListToSectionNavPresenter (SiteModel site, IAccessService accessService, IDecoupageResolver<DecoupageBaseTileViewModel> tileFactory, SectionBaseModel part)
		{
			_site = site;
			_accessService = accessService;
			_tileFactory = tileFactory;
			_currentSection = part;

			// LInk the command
			SwitchToAltViewCommand = new Command(
				async () => await SwitchToTiles(),
				CanSwitchToTiles);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Switch to tiles view
		/// </summary>
		/// <returns>The to tiles.</returns>
		private async Task SwitchToTiles()
		{
			// Checked again here because a Xamarin.Forms Command does not call CanExecute before
			// running Execute.
			if(CanSwitchToTiles())
			{
				// A global reserve access opens a multi-module page for the section as a
				// ZoneModel. If the section is not a zone, that page gets null.
				if(_accessService is Reserve.GlobalReserveAccessService globalReserveAccess)
				{
					// Go to see all reserves of site
					Modules.MultiModulesPage page = new Modules.MultiModulesPage(new Modules.MultiModulesViewModel(_site, _currentSection as ZoneModel));

					// Navigate to the page
					await AppViewModel.Instance.NavigateAsync(page, false, false);
				}
				else
				{
					// Any other access service goes to a reserves section page. The `as` cast
					// passes null when the service is not a ReserveAccessServiceBase.
					SectionPage page = new SectionPage(new ReservesSectionViewModel(_site, _currentSection, _accessService as Reserve.ReserveAccessServiceBase, _tileFactory));

					// Navigate to the page
					await AppViewModel.Instance.NavigateAsync(page, false, false);
				}
			}
		}

		/// <summary>
		/// Whehter user can switch
		/// </summary>
		/// <returns><c>true</c>, if to tiles was caned, <c>false</c> otherwise.</returns>
		internal bool CanSwitchToTiles()
		{
			// The button needs a target section. The Command never raises ChangeCanExecute, so
			// this result is only read when evaluation happens.
			return _currentSection != null;
		}

		#endregion
	}
}
