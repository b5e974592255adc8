/*
 * Translates report column options between the saved options template, the lists shown to the user
 * and the exported table layout. GetAvailableColumnOptions decides which columns a report may
 * offer. GetSelectedColumnOptionsAsync intersects that list with the template's boolean flags and
 * appends built-in and custom form fields. ImportOptionInTemplate writes a user's choice back into
 * the same flags and the FormColumns list. Paired private switches read and write each flag, so
 * both members of a pair must cover the same options. The remaining extension methods give labels,
 * header titles, column indexes, widths, fonts and alignment for export.
 */
using BatMobile.Export.Options;
using BatMobile.Site.Reserve.Export.Columns;
using BatMobile.Site.Reserve.Forms.LegacyFields;
using SolbeRia.Forms.Core.Forms;
using SolbeRia.Forms.Core.Fields;
using BatMobile.Site.Reserve.Forms.Values;
using BatMobile.Skeleton.Utils;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Referentiel;
using BatMobile.Site.Reserve.OBVOBEX;

namespace BatMobile.Site.Reserve.Export.Options
{
	public static class ColumnOptionExtensions
	{
		/// <summary>
		/// Reads the template flag that records whether a column is shown; options with no case,
		/// such as None, count as not selected. Must stay in step with ImportColumnOption.
		/// </summary>
		static bool IsColumnOptionSelected(this ReportOptionsTemplateModel template, ReportColumnOption column)
		{
			switch (column)
			{
				case ReportColumnOption.Site:
					return template.ColumnChantier;
				case ReportColumnOption.Module:
					return template.ColumnModule;
				case ReportColumnOption.Number:
					return template.ColumnId;
				case ReportColumnOption.Photo:
					return template.ColumnPhoto;
				case ReportColumnOption.Photos:
					return template.ColumnPhotos;
				case ReportColumnOption.ValidationDate:
					return template.ColumnLastValidationDate;
				case ReportColumnOption.EditionDate:
					return template.ColumnLastEditionDate;
				case ReportColumnOption.LastEditor:
					return template.ColumnLastEditor;
				case ReportColumnOption.Plan:
					return template.ColumnPlan;
				case ReportColumnOption.SubcontractorObservations:
					return template.ColumnSousTraitantCommentaire;
				case ReportColumnOption.Reminders:
					return template.ColumnReminderNumber;
				case ReportColumnOption.Emetteur:
					return template.ColumnEmetteur;
				case ReportColumnOption.CreationDate:
					return template.ColumnDateCreation;
				case ReportColumnOption.State:
					return template.ColumnEtat;
				case ReportColumnOption.CorrectionDate:
					return template.ColumnLastCorrectionDate;
				case ReportColumnOption.ObvobexSignalement:
					return template.ColumnSignalement;
				case ReportColumnOption.NextContributor:
					return template.ColumnNextContributor;
				case ReportColumnOption.LotEntreprise:
					return template.ColumnLotEntreprise;
				case ReportColumnOption.Zone:
					return template.ColumnPlan;
				case ReportColumnOption.Comments:
					return template.ColumnComments;
				default:
					return false;
			}
		}

		/// <summary>
		/// Writes one column flag. Options with no case are silently ignored, so a new option needs
		/// a case here and in IsColumnOptionSelected, or its choice is lost on save.
		/// </summary>
		static void ImportColumnOption(this ReportOptionsTemplateModel template, ReportColumnOption column, bool value)
		{
			switch (column)
			{
				case ReportColumnOption.Site:
					template.ColumnChantier = value;
					break;
				case ReportColumnOption.Module:
					template.ColumnModule = value;
					break;
				case ReportColumnOption.Number:
					template.ColumnId = value;
					break;
				case ReportColumnOption.Photo:
					template.ColumnPhoto = value;
					break;
				case ReportColumnOption.Photos:
					template.ColumnPhotos = value;
					break;
				case ReportColumnOption.ValidationDate:
					template.ColumnLastValidationDate = value;
					break;
				case ReportColumnOption.EditionDate:
					template.ColumnLastEditionDate = value;
					break;
				case ReportColumnOption.LastEditor:
					template.ColumnLastEditor = value;
					break;
				case ReportColumnOption.Plan:
					template.ColumnPlan = value;
					break;
				case ReportColumnOption.SubcontractorObservations:
					template.ColumnSousTraitantCommentaire = value;
					break;
				case ReportColumnOption.Reminders:
					template.ColumnReminderNumber = value;
					break;
				case ReportColumnOption.Emetteur:
					template.ColumnEmetteur = value;
					break;
				case ReportColumnOption.CreationDate:
					template.ColumnDateCreation = value;
					break;
				case ReportColumnOption.State:
					template.ColumnEtat = value;
					break;
				case ReportColumnOption.CorrectionDate:
					template.ColumnLastCorrectionDate = value;
					break;
				case ReportColumnOption.ObvobexSignalement:
					template.ColumnSignalement = value;
					break;
				case ReportColumnOption.NextContributor:
					template.ColumnNextContributor = value;
					break;
				case ReportColumnOption.LotEntreprise:
					template.ColumnLotEntreprise = value;
					break;
				case ReportColumnOption.Zone:
					template.ColumnPlan = value;
					break;
				case ReportColumnOption.Comments:
					template.ColumnComments = value;
					break;
			}
		}

		/// <summary>
		/// Same read pattern for the built-in form fields, keyed by field id instead of enum; any
		/// other id, including the priority field and custom fields, reads as false.
		/// </summary>
		static bool IsLegacyFieldOptionSelected(this ReportOptionsTemplateModel template, string legacyFieldId)
		{
			switch (legacyFieldId)
			{
				case LegacyFieldIds.ObservationFieldId:
					return template.ColumnObservation;
				case LegacyFieldIds.IntituleFieldId:
					return template.ColumnDescription;
				case LegacyFieldIds.EtapeFieldId:
					return template.ColumnEtape;
				case LegacyFieldIds.LocalisationFieldId:
					return template.ColumnLocalisation;
				case LegacyFieldIds.DateButoirFieldId:
					return template.ColumnDateButoir;
				case LegacyFieldIds.EntrepriseFieldId:
					return template.ColumnEntreprise;
				case LegacyFieldIds.LotFieldId:
					return template.ColumnLot;
				default:
					return false;
			}
		}

		/// <summary>
		/// Counterpart of IsLegacyFieldOptionSelected; unknown ids are ignored, which is why custom
		/// fields are kept in FormColumns instead.
		/// </summary>
		static void ImportLegacyFieldOption(this ReportOptionsTemplateModel template, string legacyFieldId, bool value)
		{
			switch (legacyFieldId)
			{
				case LegacyFieldIds.ObservationFieldId:
					template.ColumnObservation = value;
					break;
				case LegacyFieldIds.IntituleFieldId:
					template.ColumnDescription = value;
					break;
				case LegacyFieldIds.EtapeFieldId:
					template.ColumnEtape = value;
					break;
				case LegacyFieldIds.LocalisationFieldId:
					template.ColumnLocalisation = value;
					break;
				case LegacyFieldIds.DateButoirFieldId:
					template.ColumnDateButoir = value;
					break;
				case LegacyFieldIds.EntrepriseFieldId:
					template.ColumnEntreprise = value;
					break;
				case LegacyFieldIds.LotFieldId:
					template.ColumnLot = value;
					break;
			}
		}

		public static bool IsLegacyReportColumn(string fieldId)
		{
			// True for a known built-in field id other than the priority field. Such ids have a
			// dedicated template flag, while every other field id is handled as a custom column.
			return LegacyFieldIds.KnownFields.Except(LegacyFieldIds.PriorityFieldId.AsEnumerable()).Contains(fieldId);
		}

		/// <summary>
		/// Full label used in option lists. The Plan option joins the plan and bien wordings with a
		/// slash, and undefined values give an empty string.
		/// </summary>
		public static string ValueToString(this ReportColumnOption columnOption)
		{
			switch (columnOption)
			{
				case ReportColumnOption.Site:
					return Wording.Business.site;
				case ReportColumnOption.Module:
					return Wording.Business.module;
				case ReportColumnOption.Number:
					return Wording.Skeleton.numberLitteral;
				case ReportColumnOption.Photo:
					return Wording.Business.photoReportColumn;
				case ReportColumnOption.Photos:
					return Wording.Business.photos;
				case ReportColumnOption.ValidationDate:
					return Wording.Business.validationDate;
				case ReportColumnOption.EditionDate:
					return Wording.Business.editionDate;
				case ReportColumnOption.LastEditor:
					return Wording.Business.lastEditor;
				case ReportColumnOption.Plan:
					return $"{Wording.Business.planTitle} / {Wording.Business.bien}";
				case ReportColumnOption.SubcontractorObservations:
					return Wording.Business.commentaireST;
				case ReportColumnOption.Reminders:
					return Wording.Business.remindersCount;
				case ReportColumnOption.Emetteur:
					return Wording.Business.issuer;
				case ReportColumnOption.CreationDate:
					return Wording.Business.creationDate;
				case ReportColumnOption.State:
					return Wording.Business.stateTitle;
				case ReportColumnOption.CorrectionDate:
					return Wording.Business.correctionDate;
				case ReportColumnOption.ObvobexSignalement:
					return Wording.Business.customerReportForm;
				case ReportColumnOption.NextContributor:
					return Wording.Business.nextContributor;
				case ReportColumnOption.LotEntreprise:
					return Wording.Business.lotentrepriseTitle;
				case ReportColumnOption.Zone:
					return Wording.Business.zonePlan;
				case ReportColumnOption.Comments:
					return Wording.Skeleton.comments;
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Header text for the exported table, shorter than ValueToString for the dates, reminders
		/// and number. Only CreationDate depends on the report, keeping the full wording on the
		/// defect sheet. The LotEntreprise header is split over two lines by a newline, and every
		/// case not listed falls back to ValueToString.
		/// </summary>
		public static string ValueToTitleString(this ReportColumnOption columnOption, Report report)
		{
			switch (columnOption)
			{
				case ReportColumnOption.CreationDate:
					return (report == Report.FicheReserve)
						? Wording.Business.creationDate
						: Wording.Business.creation;
				case ReportColumnOption.CorrectionDate:
					return Wording.Business.correction;
				case ReportColumnOption.ValidationDate:
					return Wording.Business.validation;
				case ReportColumnOption.EditionDate:
					return Wording.Business.edition;
				case ReportColumnOption.Reminders:
					return Wording.Business.reminders;
				case ReportColumnOption.Number:
					return Wording.Skeleton.numberUppercase;
				case ReportColumnOption.Photo:
					// This character is drawn with the font that GetColumnFont returns for the
					// same option.
					return "\uE2CE";
				case ReportColumnOption.LotEntreprise:
					return $"{Wording.Business.lotTitle}\n{Wording.Business.entrepriseTitle}";
				default:
					return columnOption.ValueToString();
			}
		}

		/// <summary>
		/// Maps a column id from the on-screen list to the tag the report uses; ids with no case,
		/// such as field ids, are returned unchanged.
		/// </summary>
		public static string GetReportColumnIdFromVisualColumn(this string mobileColumnId)
		{
			switch (mobileColumnId)
			{
				case ColumnIdList.SiteListId:
					return ColumnTags.GetReportColumnTag(ReportColumnOption.Site);
				case ColumnIdList.ModuleListId:
					return ColumnTags.GetReportColumnTag(ReportColumnOption.Module);
				case ColumnIdList.PlanListId:
					return ColumnTags.SectionTag;
				case ColumnIdList.IssuerId:
					return ColumnTags.IssuerTag;
				case ColumnIdList.SubcontractorObservationId:
					return ColumnTags.SubcontractorObsTag;
				case ColumnIdList.CreationDateId:
					return ColumnTags.CreationDateTag;
				case ColumnIdList.CorrectionDateId:
					return ColumnTags.CorrectionDateTag;
				case ColumnIdList.ValidationDateId:
					return ColumnTags.ValidationDateTag;
				case ColumnIdList.EditionDateId:
					return ColumnTags.EditionDateTag;
				case ColumnIdList.LastEditorId:
					return ColumnTags.LastEditorTag;
				case ColumnIdList.RemindersId:
					return ColumnTags.RemindersTag;
				case ColumnIdList.EtatListId:
					return "etatIntegerReserve";
				case ColumnIdList.NextContributorId:
					return ColumnTags.GetReportColumnTag(ReportColumnOption.NextContributor);
				default:
					return mobileColumnId;
			}
		}

		/// <summary>
		/// Gives a column's position in the fixed export order below. For example, LotFieldId gives
		/// 3 and the State tag gives 23. Any id not in the list, null included, is redirected to
		/// the null slot and gives 12, the indicator column's position.
		/// </summary>
		public static int GetReportColumnIndex(this string columnId)
		{
			var reportColumnIds = new List<string>
			{
				ColumnTags.GetReportColumnTag(ReportColumnOption.Number),
				ColumnTags.GetReportColumnTag(ReportColumnOption.Photo),
				ColumnTags.GetReportColumnTag(ReportColumnOption.Photos),
				LegacyFieldIds.LotFieldId,
				LegacyFieldIds.EntrepriseFieldId,
				ColumnTags.GetReportColumnTag(ReportColumnOption.LotEntreprise),
				ColumnTags.GetReportColumnTag(ReportColumnOption.NextContributor),
				LegacyFieldIds.IntituleFieldId,
				LegacyFieldIds.DateButoirFieldId,
				LegacyFieldIds.EtapeFieldId,
				LegacyFieldIds.LocalisationFieldId,
				LegacyFieldIds.ObservationFieldId,
				null, // => The indicator column doesn't have a Report ColumnId.
				ColumnTags.GetReportColumnTag(ReportColumnOption.Plan),
				ColumnTags.GetReportColumnTag(ReportColumnOption.SubcontractorObservations),
				ColumnTags.GetReportColumnTag(ReportColumnOption.Reminders),
				ColumnTags.GetReportColumnTag(ReportColumnOption.Zone),
				ColumnTags.GetReportColumnTag(ReportColumnOption.Emetteur),
				ColumnTags.GetReportColumnTag(ReportColumnOption.CreationDate),
				ColumnTags.GetReportColumnTag(ReportColumnOption.CorrectionDate),
				ColumnTags.GetReportColumnTag(ReportColumnOption.ValidationDate),
				ColumnTags.GetReportColumnTag(ReportColumnOption.EditionDate),
				ColumnTags.GetReportColumnTag(ReportColumnOption.LastEditor),
				ColumnTags.GetReportColumnTag(ReportColumnOption.State),
			};
			return reportColumnIds.IndexOf(reportColumnIds.Contains(columnId) ? columnId : null); // => IndexOf must not return -1.
		}

		public static ColumnOptionViewModel ToViewModel(this ReportColumnOption columnOption) => new ColumnOptionViewModel(columnOption);

		/// <summary>
		/// Builds the ordered list of columns a report may offer. The defect sheet gets a fixed set
		/// of six. Other reports take every enum value after the first three, in declaration order,
		/// so reordering the enum changes this list. Comments is then dropped. Module returns only
		/// for the global access service, with Site in front of it when several sites are involved.
		/// ObvobexSignalement stays only for the Obvobex service, and LotEntreprise needs both the
		/// company and lot fields enabled in the form template.
		/// </summary>
		public static IEnumerable<ReportColumnOption> GetAvailableColumnOptions(this Report report, ReserveAccessServiceBase accessService, IFormTemplate template, bool withMultipleSites = false)
		{
			var columns = new List<ReportColumnOption>();
			if (report == Report.FicheReserve)
			{
				columns.Add(ReportColumnOption.State);
				columns.Add(ReportColumnOption.CreationDate);
				columns.Add(ReportColumnOption.Reminders);
				columns.Add(ReportColumnOption.Zone);
				columns.Add(ReportColumnOption.SubcontractorObservations);
				columns.Add(ReportColumnOption.Comments);
			}
			else
			{
				// Skip Site and module to exclude from the addition
				columns.AddRange(Enum.GetValues(typeof(ReportColumnOption)).Cast<ReportColumnOption>().Skip(3));
				columns.Remove(ReportColumnOption.Comments);

				if (accessService is GlobalReserveAccessService)
				{
					columns.Insert(0, ReportColumnOption.Module);
					if (withMultipleSites)
					{
						// Also inserted at index 0, after Module, so the order becomes Site,
						// Module, then the rest.
						columns.Insert(0, ReportColumnOption.Site);
					}
				}
				if (!(accessService is ObvobexReserveAccessService))
				{
					columns.Remove(ReportColumnOption.ObvobexSignalement);
				}
				if (!template.IsFieldEnabled(LegacyFieldIds.EntrepriseFieldId) ||
					!template.IsFieldEnabled(LegacyFieldIds.LotFieldId))
				{
					columns.Remove(ReportColumnOption.LotEntreprise);
				}
			}
			return columns;
		}

		/// <summary>
		/// Loads the current reserve form template and keeps the available columns whose template
		/// flag is set. It then lists the selected built-in field ids from KnownFields, followed by
		/// the custom ids in FormColumns. The custom list is the template's own collection joined
		/// by a deferred Concat, so changes to FormColumns before enumeration show up in the
		/// result.
		/// </summary>
		public static async Task<(IEnumerable<ReportColumnOption> selectedColumns, IEnumerable<string> selectedFields)> GetSelectedColumnOptionsAsync(this ReportOptionsTemplateModel template, Report report, ReserveAccessServiceBase accessService, bool withMultipleSites = false)
		{
			var reserveFormTemplate = await ReferentielHelper.Instance.ReserveFormTemplates.GetCurrentFormTemplateAsync();
			var columns = GetAvailableColumnOptions(report, accessService, reserveFormTemplate, withMultipleSites).Where(s => IsColumnOptionSelected(template, s)).ToList();
			var legacyColumns = LegacyFieldIds.KnownFields.Where(kf => IsLegacyFieldOptionSelected(template, kf)).ToList();
			var customColumns = template.FormColumns;
			return (columns, legacyColumns.Concat(customColumns));
		}

		/// <summary>
		/// Saves the user's choice into the template. Membership is tested with Contains, and
		/// ColumnOptionViewModel does not override Equals, so selectedOptions must hold the same
		/// instances as availableOptions. Enum options missing from availableOptions keep their
		/// previous flag values.
		/// </summary>
		public static void ImportOptionInTemplate(ReportOptionsTemplateModel template,
			IEnumerable<ColumnOptionViewModel> selectedOptions,
			IEnumerable<ColumnOptionViewModel> availableOptions)
		{
			// First pass: every enum-backed option gets true or false; field options carry None
			// and are skipped here.
			availableOptions
					.Where(ao => ao.ColumnOption != ReportColumnOption.None)
					.ForEach(ao => ImportColumnOption(template, ao.ColumnOption, selectedOptions.Contains(ao)));
			// FormColumns is rebuilt from scratch, so custom fields not offered in
			// availableOptions drop out of it, unlike the boolean flags.
			template.FormColumns.Clear();
			foreach (var ao in availableOptions.Where(ao => ao is FieldColumnOptionViewModel))
			{
				var fieldColumn = ao as FieldColumnOptionViewModel;
				// Built-in fields go to their own flag whether selected or not; custom fields are
				// only added when selected, in availableOptions order.
				if (IsLegacyReportColumn(fieldColumn.Field.Id))
				{
					ImportLegacyFieldOption(template, fieldColumn.Field.Id, selectedOptions.Contains(fieldColumn));
				}
				else if (selectedOptions.Contains(fieldColumn))
				{
					template.FormColumns.Add(fieldColumn.Field.Id);
				}
			}
		}

		/// <summary>
		/// Export column width: fixed pixel widths for the number, photo, photos, date and state
		/// columns, and Star units for the rest. ObvobexSignalement weighs 2 against 1 for every
		/// other column.
		/// </summary>
		public static ReportGridLength GetColumnLengthForExport(this ReportColumnOption column)
		{
			switch (column)
			{
				case ReportColumnOption.Number:
					return new ReportGridLength(ColumnOptionFactory.IdColumnWidth, ReportGridUnitType.Pixel);
				case ReportColumnOption.Photo:
					return new ReportGridLength(ColumnOptionFactory.PhotoColumnWidth, ReportGridUnitType.Pixel);
				case ReportColumnOption.Photos:
					return new ReportGridLength(ColumnOptionFactory.PhotosColumnWidth, ReportGridUnitType.Pixel);
				case ReportColumnOption.CreationDate:
				case ReportColumnOption.CorrectionDate:
				case ReportColumnOption.ValidationDate:
				case ReportColumnOption.EditionDate:
					return new ReportGridLength(ColumnOptionFactory.DateColumnWidth, ReportGridUnitType.Pixel);
				case ReportColumnOption.ObvobexSignalement:
					return new ReportGridLength(2, ReportGridUnitType.Star);
				case ReportColumnOption.State:
					return new ReportGridLength(ColumnOptionFactory.StateColumnWidth, ReportGridUnitType.Pixel);
				default:
					return new ReportGridLength(1, ReportGridUnitType.Star);
			}
		}

		/// <summary>
		/// Only the Photo column needs a specific font, for its symbol header; null for every other
		/// column.
		/// </summary>
		public static string GetColumnFont(this ReportColumnOption column)
		{
			switch (column)
			{
				case ReportColumnOption.Photo:
					return "Segoe UI Symbol";
				default:
					return null;
			}
		}

		/// <summary>
		/// Subcontractor observations are left-aligned; every other column is centered.
		/// </summary>
		public static JustificationValues GetJustificationForExport(this ReportColumnOption column)
		{
			switch (column)
			{
				case ReportColumnOption.SubcontractorObservations:
					return JustificationValues.Left;
				default:
					return JustificationValues.Center;
			}
		}
	}

	/// <summary>Defines the ColumnOptionViewModel type.</summary>
	public class ColumnOptionViewModel
	{
		public ReportColumnOption ColumnOption { get; set; }

		public ColumnOptionViewModel(ReportColumnOption columnOption)
        {
			ColumnOption = columnOption;
        }

		public override string ToString() => ColumnOption.ValueToString();
	}

	/// <summary>Defines the FieldColumnOptionViewModel type.</summary>
	public class FieldColumnOptionViewModel : ColumnOptionViewModel
	{
		public IField Field { get; set; }

		/// <summary>
		/// Uses None so the enum-based pass of ImportOptionInTemplate skips it and the field id is
		/// handled instead.
		/// </summary>
		public FieldColumnOptionViewModel(IField field) : base(ReportColumnOption.None)
		{
			Field = field;
		}

		/// <summary>
		/// The label comes from the value helper chosen for the field, not from the enum.
		/// </summary>
		public override string ToString() => ReserveValueHelperFactory.GetHelper(Field).GetLabel();
	}
}
