/*
 * Exports a site minute through a remote export service, driven by an options popup.
 * ExportMinuteAsync rejects unsaved minutes, then builds and loads a fresh
 * MinuteExportOptionsViewModel and opens its popup. For each result the popup returns,
 * GetOptionsAsync turns the current selections into a SiteMinuteExportsOptionsDto, and
 * ExportHelper.TryExportAsync sends it to a SiteMinuteExportService. The per-section flags and
 * column lists of SiteMinuteExportOptionsDto come from the view model's selected sections,
 * elements and column options, with fixed leading columns inserted afterwards.
 * SiteMinuteExportTags gathers the string tag names as static readonly fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MoreLinq;
using BatMobile.Export;
using BatMobile.Export.Options;
using BatMobile.Services;
using BatMobile.Services.Messager;
using BatMobile.Synchronization.Services.Export;
using BatMobile.Site.CompteRendu.Export.Options;
using BatMobile.SDK.Loc;
using BatMobile.Wording;

namespace BatMobile.Site.CompteRendu.Export
{
    using Section = Options.Section;

	/// <summary>
	/// Base for minute exporters: stores the SiteMinute passed at construction so derived exporters
	/// can read its name, ids and infos.
	/// </summary>
	public abstract class SiteMinuteExporterBase
			: ExporterBase
	{
		protected SiteMinute _siteMinute;

		protected SiteMinuteExporterBase( SiteMinute siteMinute )
			: base()
		{
			_siteMinute = siteMinute;
		}
	}


	/// <summary>
	/// Serializable option set for one minute export. The constructor turns every section and
	/// element flag on and sets Compression to Default, so an instance whose flags are never set
	/// exports everything.
	/// </summary>
	[Serializable]
	public class SiteMinuteExportOptionsDto
			: WordExportOptionsBase
	{
		public Boolean HasPageBreak { get; set; }
		public Boolean EmptySections { get; set; }
		public Boolean HasFrontPage { get; set; }
		public Boolean NextMinute { get; set; }
		public Boolean RolesPresences { get; set; }
		public Boolean LotsPresences { get; set; }
		public Boolean GeneralNotes { get; set; }
		public Boolean RolesNotes { get; set; }
		public Boolean LotsNotes { get; set; }
		public Boolean AttachmentsNotes { get; set; }
		public Compression Compression { get; set; }
		public Boolean ToDoNotes { get; set; }
		public Boolean Notes { get; set; }
		public Boolean InProgressNotes { get; set; }
		public Boolean DoneNotes { get; set; }

		/// <summary>
		/// The six column option lists are not set by the constructor and stay null until assigned;
		/// GetOptionsForExportAsync assigns all six.
		/// </summary>
		public List<ColumnOption> RolesPresencesColumnOptions { get; set; }
		public List<ColumnOption> LotsPresencesColumnOptions { get; set; }
		public List<ColumnOption> GeneralNotesColumnOptions { get; set; }
		public List<ColumnOption> RolesNotesColumnOptions { get; set; }
		public List<ColumnOption> LotsNotesColumnOptions { get; set; }
		public List<ColumnOption> AttachmentsNotesColumnOptions { get; set; }

		public SiteMinuteExportOptionsDto()
			: base()
		{
			HasPageBreak = true;
			EmptySections = true;
			HasFrontPage = true;
			NextMinute = true;
			RolesPresences = true;
			LotsPresences = true;
			GeneralNotes = true;
			RolesNotes = true;
			LotsNotes = true;
			AttachmentsNotes = true;
			Compression = Compression.Default;
			ToDoNotes = true;
			Notes = true;
			InProgressNotes = true;
			DoneNotes = true;
		}
	}

	/// <summary>
	/// Top-level export request: output formats and per-format export options from the base, plus
	/// one ExportGroup per report type.
	/// </summary>
	[Serializable]
	public class SiteMinuteExportsOptionsDto
			: ExportsOptionsBase
	{
		/// <summary>
		/// Filled by GetOptionsAsync with one ExportGroup for each report type selected in the
		/// popup, in selection order.
		/// </summary>
		public List<ExportGroup> ExportGroups { get; set; }

		/// <summary>
		/// Starts with a default SiteMinuteExportOptionsDto, in which every flag is true, so
		/// ExportOptions is set even when the caller assigns nothing.
		/// </summary>
		public SiteMinuteExportsOptionsDto()
			: base()
		{
			ExportOptions = new SiteMinuteExportOptionsDto();
		}

		public SiteMinuteExportsOptionsDto( SiteMinuteExportOptionsDto options )
			: base( options )
		{ }
	}

	public class SiteMinuteExporter
			: SiteMinuteExporterBase
	{
		/// <summary>
		/// Created in the constructor but replaced with a new instance at the start of each
		/// ExportMinuteAsync call, so options are always read from the instance whose popup is
		/// open.
		/// </summary>
		protected MinuteExportOptionsViewModel _minuteExportOptionsVM;

		public SiteMinuteExporter( SiteMinute siteMinute )
			: base( siteMinute )
		{
			_minuteExportOptionsVM = new MinuteExportOptionsViewModel( siteMinute );
		}

		/// <summary>
		/// Each Boolean is true exactly when the matching item is among the popup's selections.
		/// RolesPresences and LotsPresences both follow the single Presences section, so they are
		/// always equal. Each column list maps every available column option, not only the selected
		/// ones, and sets a column's flag from its membership in the selected list. The list order
		/// therefore follows the available options.
		/// </summary>
		private async Task<SiteMinuteExportOptionsDto> GetOptionsForExportAsync()
		{
			// Awaited first because the export date is taken from these infos through
			// GetDateOrToday.
			SiteMinuteInfos siteMinuteInfos = await _siteMinute.GetSiteMinuteInfosAsync();

			SiteMinuteExportOptionsDto exportOptionsDto = new SiteMinuteExportOptionsDto()
			{
				Name = _siteMinute.Name,
				PaperFormat = Format.A4.ToString(),
				IsLandscape = false,
				Date = siteMinuteInfos.GetDateOrToday(),
				Culture = Translator.Language,
				TimeZone = TimeZoneInfo.Local.Id,
				EmptySections = _minuteExportOptionsVM.SelectedPageSettings.Any( ps => ps.Setting == PageSetting.EmptySections ),
				HasPageBreak = _minuteExportOptionsVM.SelectedPageSettings.Any( ps => ps.Setting == PageSetting.PageBreaks ),
				Compression = _minuteExportOptionsVM.SelectedCompression.Compression,
				HasFrontPage = _minuteExportOptionsVM.SelectedSections.Any( s => s.Section == Section.FrontPage ),
				NextMinute = _minuteExportOptionsVM.SelectedSections.Any( s => s.Section == Section.NextReunion ),
				RolesPresences = _minuteExportOptionsVM.SelectedSections.Any( s => s.Section == Section.Presences ),
				LotsPresences = _minuteExportOptionsVM.SelectedSections.Any( s => s.Section == Section.Presences ),
				GeneralNotes = _minuteExportOptionsVM.SelectedSections.Any( s => s.Section == Section.General ),
				AttachmentsNotes = _minuteExportOptionsVM.SelectedSections.Any( s => s.Section == Section.Annexes ),
				RolesNotes = _minuteExportOptionsVM.SelectedSections.Any( s => s.Section == Section.Coordination ),
				LotsNotes = _minuteExportOptionsVM.SelectedSections.Any( s => s.Section == Section.SuiviLot ),
				Notes = _minuteExportOptionsVM.SelectedElements.Any( e => e.Element == Element.Note ),
				ToDoNotes = _minuteExportOptionsVM.SelectedElements.Any( e => e.Element == Element.TaskToDo ),
				InProgressNotes = _minuteExportOptionsVM.SelectedElements.Any( e => e.Element == Element.TaskDoing ),
				DoneNotes = _minuteExportOptionsVM.SelectedElements.Any( e => e.Element == Element.TaskDone ),
				RolesPresencesColumnOptions = _minuteExportOptionsVM.IntervenantsColumnOptions.Select( ico => GetColumnOptionFromPresencesVM( ico, _minuteExportOptionsVM.SelectedIntervenantsColumnOptions ) ).ToList(),
				LotsPresencesColumnOptions = _minuteExportOptionsVM.PrestatairesColumnOptions.Select( pco => GetColumnOptionFromPresencesVM( pco, _minuteExportOptionsVM.SelectedPrestatairesColumnOptions ) ).ToList(),
				GeneralNotesColumnOptions = _minuteExportOptionsVM.GeneralColumnOptions.Select( gco => GetColumnOptionFromNotesVM( gco, _minuteExportOptionsVM.SelectedGeneralColumnOptions ) ).ToList(),
				RolesNotesColumnOptions = _minuteExportOptionsVM.CoordinationColumnOptions.Select( gco => GetColumnOptionFromNotesVM( gco, _minuteExportOptionsVM.SelectedCoordinationColumnOptions ) ).ToList(),
				LotsNotesColumnOptions = _minuteExportOptionsVM.LotsColumnOptions.Select( gco => GetColumnOptionFromNotesVM( gco, _minuteExportOptionsVM.SelectedLotsColumnOptions ) ).ToList(),
				AttachmentsNotesColumnOptions = _minuteExportOptionsVM.AnnexesColumnOptions.Select( gco => GetColumnOptionFromNotesVM( gco, _minuteExportOptionsVM.SelectedAnnexesColumnOptions ) ).ToList()
			};

			// A Title column with width 1 and flag true is built once and put at index 0 of all
			// four notes lists, ahead of the columns the user can choose.
			ColumnOption titleNotesColumnOptions = new ColumnOption( 
                NotesColumnOption.Title.ValueToString(),
				NotesColumnOption.Title.GetNotesColumnTag(),
				new ReportGridLength( 1 ),
				true );
			exportOptionsDto.GeneralNotesColumnOptions.Insert( 0, titleNotesColumnOptions );
			exportOptionsDto.AttachmentsNotesColumnOptions.Insert( 0, titleNotesColumnOptions );
			exportOptionsDto.RolesNotesColumnOptions.Insert( 0, titleNotesColumnOptions );
			exportOptionsDto.LotsNotesColumnOptions.Insert( 0, titleNotesColumnOptions );

			// Number and Name columns with width 1 and flag true lead both presences lists.
			ColumnOption numberPresencesColumnOptions = new ColumnOption(
				PresencesColumnOption.Number.ValueToString(),
                PresencesColumnOption.Number.GetPresencesColumnTag(),
				new ReportGridLength( 1 ),
				true );
			ColumnOption namePresencesColumnOptions = new ColumnOption(
                PresencesColumnOption.Name.ValueToString(),
				PresencesColumnOption.Name.GetPresencesColumnTag(),
				new ReportGridLength( 1 ),
				true );
			// Order of inserts matters. Number goes to index 0, then Name to index 1, so a list
			// that held [A, B] becomes [Number, Name, A, B]. Doing the Name insert first would
			// leave Number ahead of Name anyway, but only because index 0 is used for Number.
			exportOptionsDto.RolesPresencesColumnOptions.Insert( 0, numberPresencesColumnOptions );
			exportOptionsDto.LotsPresencesColumnOptions.Insert( 0, numberPresencesColumnOptions );
			exportOptionsDto.RolesPresencesColumnOptions.Insert( 1, namePresencesColumnOptions );
			exportOptionsDto.LotsPresencesColumnOptions.Insert( 1, namePresencesColumnOptions );

			return exportOptionsDto;
		}

		/// <summary>
		/// Builds a notes column from a view model: label from ToString, tag from its option, width
		/// 1. The flag is true when selectedOptions holds an item with the same Option. A null
		/// selectedOptions yields false through the null-conditional and ?? false.
		/// </summary>
		private ColumnOption GetColumnOptionFromNotesVM( NotesColumnOptionViewModel notesVM, IEnumerable<NotesColumnOptionViewModel> selectedOptions ) =>
			new ColumnOption( notesVM.ToString(),
							  notesVM.Option.GetNotesColumnTag(),
							  new ReportGridLength( 1 ),
							  selectedOptions?.Any( sgco => sgco.Option == notesVM.Option ) ?? false );

		/// <summary>
		/// Presences counterpart of GetColumnOptionFromNotesVM with the same label, tag, width and
		/// flag rules. selectedOptions is read directly, without a null check.
		/// </summary>
		private ColumnOption GetColumnOptionFromPresencesVM( PresencesColumnOptionViewModel presencesVM, IEnumerable<PresencesColumnOptionViewModel> selectedOptions ) =>
			new ColumnOption( presencesVM.ToString(),
							  presencesVM.Option.GetPresencesColumnTag(),
							  new ReportGridLength( 1 ),
							  selectedOptions.Any( sgco => sgco.Option == presencesVM.Option ) );

		/// <summary>
		/// Overrides the ExporterBase hook. Formats and ExportGroups are projected from the popup's
		/// selections at call time, and the nested options come from GetOptionsForExportAsync, so
		/// every call reflects the current popup state.
		/// </summary>
		protected override async Task<ExportsOptionsBase> GetOptionsAsync()
		{
			SiteMinuteExportsOptionsDto exportOptionsDto = new SiteMinuteExportsOptionsDto()
			{
				Name = _siteMinute.Name,
				Formats = _minuteExportOptionsVM.SelectedReportFileFormats.Select( sr => sr.ReportFileFormat ).ToList(),
				ExportOptions = await GetOptionsForExportAsync(),
				ExportGroups = _minuteExportOptionsVM.SelectedReportTypes.Select( srt => new ExportGroup( srt.ReportType ) ).ToList()
			};
			return exportOptionsDto;
		}

		/// <summary>
		/// Returns true only when an export attempt ends with StatusException or CriticalError. It
		/// returns false when the minute is new, after a successful export, or when the popup stops
		/// producing results.
		/// </summary>
		public async Task<Boolean> ExportMinuteAsync()
		{
			// An unsaved minute has no server ids to export, so only a message is shown and no
			// popup is opened.
			if ( _siteMinute.IsNew() )
			{
				await MessagerServices.ShowMessageAsync( String.Empty, Minutes.generateOnNewReportError );
				return false;
			}

			// The view model is rebuilt and loaded before its popup is launched, so earlier
			// selections and state from a previous call are not carried over.
			_minuteExportOptionsVM = new MinuteExportOptionsViewModel( _siteMinute );
			await _minuteExportOptionsVM.LoadVMAsync();
			await _minuteExportOptionsVM.LaunchExportOptionsPopupAsync();

			// Each result from the popup triggers one export attempt. Any status other than
			// Success, StatusException or CriticalError loops back to wait for another result,
			// with the popup still open.
			while ( await _minuteExportOptionsVM.WaitForNewResultAsync() )
			{
				// The service is passed as a factory, and the options are rebuilt on every
				// iteration from the current selections. GetOptionsAsync returns a
				// SiteMinuteExportsOptionsDto, so the as cast does not produce null here.
				HandleWebServiceStatus exportStatus = await ExportHelper.TryExportAsync<SiteMinuteExportsOptionsDto>(
					() => new SiteMinuteExportService( _siteMinute.IdRoot, _siteMinute.Id ),
					( await GetOptionsAsync() ) as SiteMinuteExportsOptionsDto );

				if ( exportStatus == HandleWebServiceStatus.Success )
				{
					// On success the popup is closed and unloaded before the notification, and the
					// loop ends (the closed popup gives no further result).
					await _minuteExportOptionsVM.CloseCurrentOptionsPopupAsync();
					_minuteExportOptionsVM.Unload();
					await ExportHelper.NotifyExportSuccessAsync();
					break;
				}

				// On these two statuses the method returns at once, without closing or unloading
				// the popup.
				if ( exportStatus == HandleWebServiceStatus.StatusException || exportStatus == HandleWebServiceStatus.CriticalError )
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Tag names as static readonly strings rather than const, so their values are read at run time
	/// and not copied into the callers' compiled code.
	/// </summary>
	public static class SiteMinuteExportTags
	{
		public static readonly String PageGarde = "pageGarde";
		public static readonly String TitleChantierOperationTag = "title_chantier-operation";
		public static readonly String TitleChantierCaseNumberTag = "title_chantier-num_affaire";
		public static readonly String TitleChantierClientTag = "title_chantier-client";
		public static readonly String TitleChantierAdresseTag = "title_chantier-adresse";
		public static readonly String TitleChantierTelTag = "title_chantier-tel";
		public static readonly String LogoTag = "Logo";
		public static readonly String NomCRTag = "chantier-nom_cr";
		public static readonly String NumeroCRTag = "chantier-num_cr";
		public static readonly String CRTitleTag = "cr_title";
		public static readonly String CRTitleDateTag = "cr_title_date";
		public static readonly String ChantierSemaineTag = "chantier-semaine";
		public static readonly String NextReunionDateTag = "next_reu-date";
		public static readonly String NextReunionLieuTag = "next_reu-lieu";
		public static readonly String ChantierAdresseTag = "chantier-adresse";
		public static readonly String ChantierInfosTag = "chantier-infos";
		public static readonly String SectionNextReunionTag = "section_next_reunion";
		public static readonly String TitleNextReunionTag = "title_next_reunion";
		public static readonly String NextReunionLocationLegacyTag = "next_reunion_location_legacy";
		public static readonly String NextReunionLocationLabelTag = "next_reunion_location_label";
		public static readonly String NextReunionLocationTag = "next_reunion_location";
		public static readonly String NextReunionAgendaLabelTag = "next_reunion_agenda_label";
		public static readonly String NextReunionAgendaTag = "next_reunion_agenda";
		public static readonly String PhraseDeadline1Tag = "phraseDeadline1";
		public static readonly String PhraseDeadline2Tag = "phraseDeadline2";
		public static readonly String DaysDeadlineTag = "daysDeadline";
		public static readonly String HeaderNumberTag = "header_number";
		public static readonly String HeaderConvocTag = "header_convoc";
		public static readonly String HeaderPresenceTag = "header_presence";
		public static readonly String HeaderConvocNextTag = "header_convocNext";
		public static readonly String HeaderDiffusionTag = "header_diffusion";
		public static readonly String HeaderEffectifTag = "header_effectif";
		public static readonly String HeaderPenaliteTag = "header_penalites";
		public static readonly String HeaderPenaliteEntrepriseTag = "header_penalites_entreprise";
		public static readonly String PhrasePresencesTag = "phrase_presences";
		public static readonly String NumPresenceTag = "presences-fonction_id";
		public static readonly String NomPresenceTag = "presences-fonction";
		public static readonly String EntreprisePresenceTag = "presences-nom";
		public static readonly String AdressePresenceTag = "presences-adresse";
		public static readonly String ContactNomPresenceTag = "presences-nom_rep";
		public static readonly String FonctionPresenceTag = "presences-fonction_rep";
		public static readonly String EmailPresenceTag = "presences-email_rep";
		public static readonly String TelPresenceTag = "presences-tel_rep";
		public static readonly String ConvocPresenceTag = "presences-convoc";
		public static readonly String PresencePresenceTag = "presences-presence";
		public static readonly String ConvocNextPresenceTag = "presences-convocNext";
		public static readonly String DiffusionPresenceTag = "presences-diffusion";
		public static readonly String EffectifPresenceTag = "presences-effectif";
		public static readonly String PenalitePresenceTag = "presences-penalites";
		public static readonly String PenaliteEntreprisePresenceTag = "presences-penalites_entreprise";
		public static readonly String LegendeIntervenantsTag = "legende_intervenants";
		public static readonly String SautGeneralTag = "saut_general";
		public static readonly String NotesIntervenantsTag = "notes_intervenants";
		public static readonly String NotesPrestatairesTag = "notes_entreprises";
		public static readonly String PiecesJointesTag = "PJ";
		public static readonly String SmallOutputSectionTag = "section_sorties_S";
		public static readonly String LargeOutputSectionTag = "section_sorties_L";
		public static readonly String MinSectionTag = "section_min";
		public static readonly String SubsectionTag = "sous_section";
		public static readonly String SectionNumberTag = "numero_section";
		public static readonly String SectionTitleTag = "titre_section";
		public static readonly String InputTitleTag = "titre_entree";
		public static readonly String Output1TitleTag = "titre_sortie1";
		public static readonly String Output2TitleTag = "titre_sortie2";
		public static readonly String Output3TitleTag = "titre_sortie3";
		public static readonly String SectionSubtitleTag = "titre_sous_section";
		public static readonly String InputTag = "entree";
		public static readonly String Output1Tag = "sortie_1";
		public static readonly String Output2Tag = "sortie_2";
		public static readonly String Output3Tag = "sortie_3";
		public static readonly String NotesEntrepriseTag = "notes_entreprise";
		public static readonly String NomEntrepriseTag = "name_entreprise";
		public static readonly String NumeroRoleTag = "num_role";
		public static readonly String NumeroLotTag = "num_lot";
		public static readonly String HeaderCoordinationTag = "header_coordination";
		public static readonly String HeaderSuiviLotTag = "header_suiviLot";
		public static readonly String HeaderAnnexesTag = "header_annexes";
		public static readonly String HeaderCreatedOnTag = "header_createdOn";
		public static readonly String HeaderStatusTag = "header_status";
		public static readonly String TitleTag = "title";
		public static readonly String SubtitleTag = "subtitle";
		public static readonly String NoteTag = "note";
		public static readonly String SubnoteTag = "subnote";
		public static readonly String NoteUrgentTag = "note_urgent";
		public static readonly String SubnoteUrgentTag = "subnote_urgent";
		public static readonly String PhotoBlockTag = "block_photo";
		public static readonly String SmallPhotoBlockTag = "block_small_photo";
		public static readonly String LegendeTag = "legende";
		public static readonly String PhotoTag = "photo";
		public static readonly String PhotosTag = "photos";
		public static readonly String PercentNoteTag = "percentNote";
		public static readonly String ColorTag = "color";
		public static readonly String NoteReportNumberTag = "minute_number";
		public static readonly String CreatedOnTag = "created_on";
	}
}
