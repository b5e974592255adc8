/*
 * Builds the dashboard's filter panels for a set of sites and reserves, and turns the user's
 * selections into SQL fragments. LoadVMAsync fills Filters with string and date filter view
 * models, giving each a data loader and a filter-string builder. When a filter is added to
 * Filters, the view model subscribes to its change event, marks itself changed and raises
 * FiltersHaveChanged. BuildFiltersString then joins every filter's fragment into one string of
 * "AND ..." clauses. InitReserveIds must be called before loading, because most loaders query by
 * the stored reserve ids.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Database.Accessors;
using BatMobile.SDK.Controls.Filters;
using BatMobile.Site;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Infos;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Forms.Values;
using BatMobile.Site.Reserve.ReserveModules;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Users;
using BatMobile.Utils;
using BatMobile.Wording;
using MoreLinq;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Fields.Custom;
using SolbeRia.Forms.Core.Fields.Dates;
using SolbeRia.Forms.Core.Fields.Lists;
using SolbeRia.Forms.Core.Forms;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.Dashboard
{
	/// <summary>
	/// Holds every dashboard filter and the builders that turn each filter's checked items or date
	/// range into SQL text starting with "AND".
	/// </summary>
	public class DashboardFiltersViewModel : ObservableObject
	{
		/// <summary>
		/// Raised with a null sender and null arguments whenever a filter reports a change or all
		/// filters are reset.
		/// </summary>
		public event EventHandler FiltersHaveChanged;
		public ObservableCollection<DashboardFilterViewModel> Filters { get; set; }
		/// <summary>
		/// Both typed views are recomputed from Filters on each enumeration, so they keep the order
		/// in which filters were added.
		/// </summary>
		public IEnumerable<DashboardStringFilterViewModel> StringFilters => Filters.OfType<DashboardStringFilterViewModel>();
		public IEnumerable<DashboardDateFilterViewModel> DateFilters => Filters.OfType<DashboardDateFilterViewModel>();
		/// <summary>
		/// Set to true by any filter change; this class never clears it.
		/// </summary>
		public bool HasChanged { get; set; }
		public DashboardStringFilterViewModel OrganisationsFilter { get; private set; }
		public DashboardStringFilterViewModel TradesFilter { get; private set; }
		public DashboardStringFilterViewModel StatesFilter { get; private set; }
		public DashboardStringFilterViewModel BiensFilter { get; private set; }
		public DashboardStringFilterViewModel SitesFilter { get; private set; }
		public Command ResetAllFiltersCommand { get; set; }
		/// <summary>
		/// Used as the CanExecute test of ResetAllFiltersCommand, so the command is enabled only
		/// while at least one filter narrows the results.
		/// </summary>
		public bool CanResetFilters => Filters.Any(filter => filter.IsFiltered);
		public int ActiveFiltersCount => Filters.Count(filter => filter.IsFiltered);

		private readonly IEnumerable<SiteModel> _sites;
		/// <summary>
		/// Reserve ids given by InitReserveIds and read by the data loaders; it stays null until
		/// that call.
		/// </summary>
		private IEnumerable<string> _reserveIds;
		/// <summary>
		/// Module filter kept apart because its own builder returns nothing; BuildOprFilterString
		/// and BuildGdcFilterString read its items directly.
		/// </summary>
		private DashboardStringFilterViewModel _modulesFilter;
		/// <summary>
		/// Cache filled on first use by GetFormValues.
		/// </summary>
		private IEnumerable<Dictionary<string, object>> _formValues;

		public DashboardFiltersViewModel(IEnumerable<SiteModel> sites)
		{
			_sites = sites;
			Filters = new ObservableCollection<DashboardFilterViewModel>();
			// Filters added later are subscribed here, so each one's ItemsHaveChanged reaches
			// FiltersChangedFromPanel.
			Filters.CollectionChanged += Filters_CollectionChanged;
			ResetAllFiltersCommand = new Command(ResetAllFilters, () => CanResetFilters);
		}

		private void Filters_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Only added items are handled; each one that is a DashboardFilterViewModel is wired
			// to the panel change handler.
			foreach (object newItem in e.NewItems)
			{
				DashboardFilterViewModel filter = newItem as DashboardFilterViewModel;
				if (filter != null)
				{
					filter.ItemsHaveChanged += FiltersChangedFromPanel;
				}
			}
		}

		/// <summary>
		/// Matches custom list fields inside the serialized FormValuesBlob text. For example, with
		/// fieldId F, items A and B checked out of three, it gives "AND (INSTR(FormValuesBlob,
		/// '"F":"A"') OR INSTR(FormValuesBlob, '"F":"B"') ) ". Single quotes in values are doubled
		/// so they stay inside the SQL literals.
		/// </summary>
		private string BuildCustomFieldFilterString(IEnumerable<FilterStateViewModel> filters, string fieldId)
		{
			List<string> checkedItems = filters
				.Where(item => item.IsChecked)
				.Select(item => item.Value?.Replace("'", "''"))
				.ToList();

			string filterString = string.Empty;

			// When every item is checked the filter narrows nothing, so it returns an empty
			// string.
			if (checkedItems.Count != filters.Count())
			{
				bool firstItem = true;
				filterString += "AND (";
				foreach (string item in checkedItems.Where(item => item != null))
				{
					var exactMatch = "\"" + fieldId + "\":\"" + item + "\"";
					filterString += firstItem ? string.Empty : "OR ";
					filterString += $"INSTR(FormValuesBlob, '{exactMatch}') ";
					firstItem = false;
				}

				// The null item stands for no value, which matches an empty string stored for the
				// key or a blob without the key.
				if (checkedItems.Any(item => item == null)) // Empty field value
				{
					filterString += firstItem ? string.Empty : "OR ";
					filterString += $"INSTR(FormValuesBlob, '\"{fieldId}\":\"\"') ";
					filterString += $"OR NOT INSTR(FormValuesBlob, '\"{fieldId}\"') ";
				}

				// With nothing checked, the clause becomes "AND (FALSE) " and no row passes.
				if (!checkedItems.Any())
				{
					filterString += "FALSE";
				}

				filterString += ") ";
			}

			return filterString;
		}

		/// <summary>
		/// Compares a date stored in the blob with the range. It takes 10 characters starting 39
		/// characters after the first match of fieldId, removes dashes, and compares the result as
		/// text with from and to formatted yyyyMMdd. Rows whose blob lacks fieldId always pass.
		/// </summary>
		private string BuildCustomDateFieldFilterString(DateTime? from, DateTime? to, string fieldId)
		{
			string sqlFilter = string.Empty;
			if (from.HasValue || to.HasValue)
			{
				sqlFilter += $"AND (( instr(FormValuesBlob, '{fieldId}') ";
				sqlFilter += from.HasValue ? $"AND (SELECT REPLACE((SELECT substr(FormValuesBlob, instr(FormValuesBlob, '{fieldId}') + 39, 10)), '-', '') >= '{from.Value:yyyyMMdd}') " : string.Empty;
				sqlFilter += to.HasValue ? $"AND (SELECT REPLACE((SELECT substr(FormValuesBlob, instr(FormValuesBlob, '{fieldId}') + 39, 10)), '-', '') <= '{to.Value:yyyyMMdd}') " : string.Empty;
				sqlFilter += $") OR instr(FormValuesBlob, '{fieldId}') = 0) ";
			}

			return sqlFilter;
		}

		/// <summary>
		/// Starts from the custom-field clause for PriorityFieldId and treats Average as the value
		/// of reserves that have no priority key.
		/// </summary>
		private string BuildPriorityFilterString(IEnumerable<FilterStateViewModel> filters)
		{
			string filterString = BuildCustomFieldFilterString(filters, "PriorityFieldId");
			List<string> checkedItems = filters
				.Where(item => item.IsChecked)
				.Select(item => item.Value?.Replace("'", "''"))
				.ToList();

			if (filterString != string.Empty && checkedItems.Contains("Average"))
			{
				// Strips the trailing space and every closing parenthesis, then closes the group
				// again after the extra OR, so rows without the key join the matches.
				filterString = filterString.TrimEnd(' ').TrimEnd(')');
				filterString += "OR NOT INSTR(FormValuesBlob, '\"PriorityFieldId\"'))";
			}

			return filterString;
		}

		/// <summary>
		/// Builds an IN clause on a plain column. For example, column Etape with A and B checked
		/// out of three gives "AND (Etape IN ('A','B')) ". A checked null adds '' to the list and
		/// "OR Etape IS NULL". With asInteger the values are written without quotes.
		/// </summary>
		public string BuildStandardFilterString(IEnumerable<FilterStateViewModel> filters, string filterColumn, bool asInteger = false)
		{
			List<string> checkedItems = filters
				.Where(item => item.IsChecked)
				.Select(item => item.Value?.Replace("'", "''"))
				.ToList();

			string filterString = string.Empty;

			if (checkedItems.Count != filters.Count())
			{
				bool firstItem = true;
				filterString += "AND (" + filterColumn + " IN (";
				foreach (string item in checkedItems)
				{
					filterString += firstItem ? string.Empty : ",";
					firstItem = false;
					if (item != null)
					{
						filterString += asInteger ? item : "'" + item + "'";
					}
					else
					{
						filterString += "''";
					}
				}

				if (checkedItems.Any(item => item == null))
				{
					filterString = filterString + ") OR " + filterColumn + " IS NULL)";
				}
				else
				{
					filterString += ")) ";
				}
			}

			return filterString;
		}

		/// <summary>
		/// Filters on DateButoir, which is stored as DateTime ticks. Rows whose value falls on the
		/// day of ApplicationServices.NO_DATE_SELECTED always pass. Otherwise from is moved back by
		/// its hour, and the upper bound is the day after to, exclusive, so the whole to day is
		/// included.
		/// </summary>
		public string BuildDateButoirFilterString(DateTime? from, DateTime? to)
		{
			string sqlFilter = string.Empty;

			if (from.HasValue || to.HasValue)
			{
				// Subtracts the sentinel's hour and minute to get the start of its day; the next
				// bound is one day later.
				DateTime fromMidnight = ApplicationServices.NO_DATE_SELECTED
					.AddMinutes(-ApplicationServices.NO_DATE_SELECTED.Minute)
					.AddHours(-ApplicationServices.NO_DATE_SELECTED.Hour);
				DateTime toMidnight = fromMidnight.AddDays(1);

				sqlFilter += $"AND ((DateButoir >= {fromMidnight.Ticks} AND DateButoir < {toMidnight.Ticks}) OR (";
				sqlFilter += from.HasValue ? $"DateButoir >= {from.Value.AddHours(-from.Value.Hour).Ticks} " : string.Empty;
				sqlFilter += to.HasValue
					? $"{(from.HasValue ? "AND " : string.Empty)}DateButoir < {to.Value.AddDays(1).Ticks} "
					: string.Empty;
				sqlFilter += "))";
			}

			return sqlFilter;
		}

		/// <summary>
		/// Adds, when the no-value item is checked, reserves whose EntrepriseId points to no
		/// EntrepriseModel row.
		/// </summary>
		public string BuildCompaniesFilterString(IEnumerable<FilterStateViewModel> filters)
		{
			string filterString = BuildStandardFilterString(filters, "EntrepriseId");
			FilterStateViewModel filter = filters.FirstOrDefault(item => item.Value == null);
			if (filterString != string.Empty && filter != null && filter.IsChecked)
			{
				// In that case the standard clause ends with "IS NULL)", so trimming removes that
				// closing parenthesis and the extra OR is closed with one.
				filterString = filterString.TrimEnd(')');
				filterString += " OR (SELECT Id FROM EntrepriseModel WHERE Id = EntrepriseId) IS NULL)";
			}
			return filterString;
		}

		/// <summary>
		/// The checked items are lot ids. The clause matches any LotId whose Num and Nom, joined by
		/// a space, equal those of a checked lot, so identical lots under other ids also match.
		/// </summary>
		public string BuildTradesFilterString(IEnumerable<FilterStateViewModel> filters)
		{
			List<string> checkedItems = filters
				.Where(item => item.IsChecked)
				.Select(item => item.Value?.Replace("'", "''"))
				.ToList();

			string filterString = string.Empty;

			if (checkedItems.Count != filters.Count())
			{
				bool firstItem = true;
				filterString += "AND (LotId IN (SELECT Id FROM LotChantierModel WHERE Num || ' ' || Nom IN (SELECT Num || ' ' || Nom FROM LotChantierModel WHERE Id IN (";
				foreach (string item in checkedItems)
				{
					filterString += firstItem ? string.Empty : ",";
					firstItem = false;
					if (item != null)
					{
						filterString += "'" + item + "'";
					}
					else
					{
						filterString += "''";
					}
				}

				if (checkedItems.Any(item => item == null))
				{
					// A checked null also admits reserves whose LotId is empty or null.
					filterString += "))) OR LotId = '' OR LotId IS NULL)";
				}
				else
				{
					filterString += ")))) ";
				}
			}

			return filterString;
		}

		/// <summary>
		/// Adds one ReserveModuleId exclusion for each unchecked module other than the GDC module;
		/// it returns empty before LoadVMAsync has created the module filter.
		/// </summary>
		public string BuildOprFilterString()
		{
			string filterString = string.Empty;

			if (_modulesFilter != null)
			{
				foreach (FilterStateViewModel filterItem in _modulesFilter.FilterItems)
				{
					if (filterItem.Value != ReserveModules.GdcModule.Id && !filterItem.IsChecked)
					{
						filterString = $"{filterString}AND ReserveModuleId != '{filterItem.Value?.Replace("'", "''")}' ";
					}
				}
			}

			return filterString;
		}

		/// <summary>
		/// When the GDC module item exists and is unchecked, it returns a clause that is always
		/// false, so GDC results are all dropped.
		/// </summary>
		public string BuildGdcFilterString()
		{
			string filterString = string.Empty;

			if (_modulesFilter != null)
			{
				FilterStateViewModel filterItem = _modulesFilter.FilterItems.FirstOrDefault(item => item.Value == ReserveModules.GdcModule.Id);
				if (filterItem != null && !filterItem.IsChecked)
				{
					filterString += "AND 0 = 1 ";
				}
			}

			return filterString;
		}

		/// <summary>
		/// The state is inserted unquoted as a number. String filter clauses come first and date
		/// filter clauses after them, each group in Filters order.
		/// </summary>
		public string BuildFiltersString(string state)
		{
			string filterString = string.Empty;

			if (!string.IsNullOrEmpty(state))
			{
				filterString += "AND RealState = " + state + " ";
			}

			foreach (DashboardStringFilterViewModel stringFilter in StringFilters)
			{
				filterString += stringFilter.BuildFilterString(stringFilter.FilterItems);
			}
			foreach (DashboardDateFilterViewModel dateFilter in DateFilters)
			{
				filterString += dateFilter.BuildFilterString(dateFilter.FromDate, dateFilter.ToDate);
			}

			return filterString;
		}

		/// <summary>
		/// Values are the numeric ReserveState codes as text, which the states filter compares as
		/// integers on RealState.
		/// </summary>
		private IEnumerable<FilterItem> GetStatesItems()
		{
			return new List<FilterItem>
				{
					new FilterItem { Label = Business.pending, Value = ((int)ReserveState.Pending).ToString() },
					new FilterItem { Label = Business.raised, Value = ((int)ReserveState.Raised).ToString() },
					new FilterItem { Label = Business.corrected, Value = ((int)ReserveState.Corrected).ToString() },
					new FilterItem { Label = Business.validated, Value = ((int)ReserveState.Validated).ToString() },
					new FilterItem { Label = Business.aborted, Value = ((int)ReserveState.Aborted).ToString() },
				};
		}

		/// <summary>
		/// The no-value item comes first, and the other statuses follow sorted by label. Values are
		/// numeric codes compared as integers.
		/// </summary>
		private IEnumerable<FilterItem> GetIssuerStatusItems()
		{
			List<FilterItem> noValue = new List<FilterItem>
				{
					new FilterItem { Label = Business.noValue, Value = null },
				};

			List<FilterItem> values = new List<FilterItem>
				{
					new FilterItem { Label = ApplicationStatus.Administrator.ValueToString(), Value = ((int)ApplicationStatus.Administrator).ToString() },
					new FilterItem { Label = ApplicationStatus.Manager.ValueToString(), Value = ((int)ApplicationStatus.Manager).ToString() },
					new FilterItem { Label = ApplicationStatus.User.ValueToString(), Value = ((int)ApplicationStatus.User).ToString() },
					new FilterItem { Label = ApplicationStatus.Subcontractor.ValueToString(), Value = ((int)ApplicationStatus.Subcontractor).ToString() }
				};
			// Only the real values are sorted, so the no-value item stays at the top.
			noValue.AddRange(values.OrderBy(item => item.Label).ToList());

			return noValue;
		}

		private IEnumerable<FilterItem> GetIssuerTypeItems()
		{
			List<FilterItem> noValue = new List<FilterItem>
				{
					new FilterItem { Label = Business.noValue, Value = null },
				};

			List<FilterItem> values = new List<FilterItem>
				{
					new FilterItem { Label = ContactStatus.Proprietaire.StatusToString(TypeResidence.ResidencePrincipale), Value = ((int)ContactStatus.Proprietaire).ToString() },
					new FilterItem { Label = ContactStatus.Gestionnaire.StatusToString(TypeResidence.ResidencePrincipale), Value = ((int)ContactStatus.Gestionnaire).ToString() },
					new FilterItem { Label = ContactStatus.Locataire.StatusToString(TypeResidence.ResidencePrincipale), Value = ((int)ContactStatus.Locataire).ToString() }
				};
			noValue.AddRange(values.OrderBy(item => item.Label).ToList());

			return noValue;
		}

		/// <summary>
		/// Loads all site infos at the same time. Each distinct agency becomes one item, and a null
		/// agency gets the no-value label with a null value.
		/// </summary>
		private async Task<IEnumerable<FilterItem>> GetAgencyItemsAsync()
		{
			List<Task<SiteInfosModel>> siteInfosTasks = _sites.Select(site => site.GetSiteInfosAsync()).ToList();
			SiteInfosModel[] siteInfos = await Task.WhenAll(siteInfosTasks).NoSync();
			return siteInfos
				.Select(si => si.Agency)
				.Distinct()
				.OrderBy(a => a)
				.Select(agency => new FilterItem { Label = agency ?? Business.noValue, Value = agency })
				.ToList();
		}

		/// <summary>
		/// Needs _reserveIds. It lists the ReserveModuleId values of OPR reserves and resolves them
		/// to modules in one bulk call.
		/// </summary>
		private async Task<IEnumerable<FilterItem>> GetModulesItems()
		{
			List<string> moduleOPRIds = (await UserSpaceDatabaseManager.Instance.Query(DashboardAccessor.GetStandardFieldValueQuery("ReserveModuleId", _reserveIds, ReserveTypeWish.OPR))).ToList();
			IEnumerable<ReserveModule> modules = await ReserveModulesAccessor.GetBulkReserveModulesAsync(moduleOPRIds);
			List<FilterItem> items = new List<FilterItem>(modules.Select(m => new FilterItem { Label = m.GetName(), Value = m.Id }));

			// OPR and OBVOBEX are added here when their ids appear among the reserves but the bulk
			// lookup did not return them.
			if (items.All(i => i.Value != ReserveModules.OprModule.Id) && moduleOPRIds.Any(m => m == ReserveModules.OprModule.Id))
			{
				items.Add(new FilterItem { Label = ReserveModules.OprModule.GetName(), Value = ReserveModules.OprModule.Id });
			}
			if (items.All(i => i.Value != ReserveModules.ObvobexModule.Id) && moduleOPRIds.Any(m => m == ReserveModules.ObvobexModule.Id))
			{
				items.Add(new FilterItem { Label = ReserveModules.ObvobexModule.GetName(), Value = ReserveModules.ObvobexModule.Id });
			}
			// The GDC entry depends only on reserve ids that start with ReserveGdc, not on the
			// module query.
			if (_reserveIds.Any(r => r.StartsWith("ReserveGdc")))
			{
				items.Add(new FilterItem { Label = ReserveModules.GdcModule.GetName(), Value = ReserveModules.GdcModule.Id });
			}

			return items.OrderBy(i => i.Label).ToList();
		}

		/// <summary>
		/// Awaits each site's infos in turn. Each item carries the site id, which the sites filter
		/// compares with IdRoot.
		/// </summary>
		private async Task<IEnumerable<FilterItem>> GetSitesItemsAsync()
		{
			List<FilterItem> res = new List<FilterItem>();
			foreach (SiteModel site in _sites)
			{
				res.Add(new FilterItem
						{
							Label = (await site.GetSiteInfosAsync()).Name,
							Value = site.Id
						});
			}
			return res.OrderBy(site => site.Label).ToList();
		}

		/// <summary>
		/// Sorting happens after labels are set, so the no-value entry for a null client is placed
		/// by its label.
		/// </summary>
		private async Task<IEnumerable<FilterItem>> GetClientsItems()
		{
			List<Task<SiteInfosModel>> siteInfosTasks = _sites.Select(site => site.GetSiteInfosAsync()).ToList();
			SiteInfosModel[] siteInfos = await Task.WhenAll(siteInfosTasks);
			return siteInfos
				.Select(si => si.Client)
				.Distinct()
				.Select(client => new FilterItem { Label = client ?? Business.noValue, Value = client })
				.OrderBy(fi => fi.Label)
				.ToList();
		}

		/// <summary>
		/// Builds items from the values stored under the field id across the cached form values,
		/// after a leading no-value item. A StringListField stores option ids, so they are mapped
		/// to their options; an unknown id gives an item with null label and value.
		/// </summary>
		private async Task<IEnumerable<FilterItem>> GetCustomFieldItems(IField field)
		{
			IEnumerable<Dictionary<string, object>> formValues = await GetFormValues();
			List<object> fieldValues = formValues.Where(value => value.ContainsKey(field.Id)).Select(value => value[field.Id]).ToList();
			List<FilterItem> items = new List<FilterItem> { new FilterItem { Label = Business.noValue, Value = null } };
			List<FilterItem> itemsToAdd = new List<FilterItem>();
			if (field is StringListField stringListField)
			{
				itemsToAdd.AddRange(fieldValues.Where(value => value != null).Select(o => stringListField.Options.FirstOrDefault(opt => opt.Id == o.ToString())).Select(value => new FilterItem { Label = value?.Value, Value = value?.Id }));
			}
			else if (field is OpenStringListField)
			{
				itemsToAdd.AddRange(fieldValues.Where(value => value != null).Select(value => new FilterItem { Label = value.ToString(), Value = value.ToString() }));
			}
			// Keeps the first item of each value, so a value repeated across many reserves appears
			// once.
			items.AddRange(itemsToAdd.GroupBy(item => item.Value).Select(group => group.First()));
			return items;
		}

		/// <summary>
		/// Values are the enum names, which BuildPriorityFilterString matches; Average must stay
		/// that name for its special case.
		/// </summary>
		private IEnumerable<FilterItem> GetPriorityItems()
		{
			return new List<FilterItem>
				{
					new FilterItem { Label = ReservePriority.Low.ValueToString(), Value = ReservePriority.Low.ToString() },
					new FilterItem { Label = ReservePriority.Average.ValueToString(), Value = ReservePriority.Average.ToString() },
					new FilterItem { Label = ReservePriority.High.ValueToString(), Value = ReservePriority.High.ToString() },
				};
		}

		private void FiltersChangedFromPanel(object sender, EventArgs e)
		{
			HasChanged = true;
			// Refreshes the reset command's enabled state before listeners are told.
			ResetAllFiltersCommand.ChangeCanExecute();
			FiltersHaveChanged?.Invoke(null, null);
		}

		/// <summary>
		/// Loaded once per instance; a later InitReserveIds call does not refresh this cache.
		/// </summary>
		private async Task<IEnumerable<Dictionary<string, object>>> GetFormValues()
		{
			if (_formValues == null)
			{
				_formValues = await DashboardAccessor.GetFormValues(_reserveIds);
			}
			return _formValues;
		}

		public void InitReserveIds(IEnumerable<string> ids)
		{
			_reserveIds = ids;
		}

		/// <summary>
		/// Checks every string item and clears every date range, notifies listeners, then clears
		/// each filter's HasChanged flag.
		/// </summary>
		public void ResetAllFilters()
		{
			StringFilters.ForEach(filter => filter.SetAll(true));
			DateFilters.ForEach(filter => filter.Reset());
			FiltersHaveChanged?.Invoke(null, null);
			foreach (DashboardFilterViewModel filter in Filters)
			{
				filter.HasChanged = false;
			}
		}

		/// <summary>
		/// These three helpers forward to the given filter and ignore a null one.
		/// </summary>
		public void SelectUniqueLabel(DashboardStringFilterViewModel filter, string value)
		{
			filter?.SelectUniqueLabel(value);
		}

		public void SelectUniqueValue(DashboardStringFilterViewModel filter, string value)
		{
			filter?.SelectUniqueValue(value);
		}

		public void SelectAllValues(DashboardStringFilterViewModel filter)
		{
			filter?.SetAll(true);
		}

		/// <summary>
		/// Fills Filters in the order their clauses will appear. Only the bien or site filter,
		/// states, trades and organisations are loaded here; the others keep their GetData for
		/// later. _reserveIds must be set first.
		/// </summary>
		public async Task LoadVMAsync(IFormTemplate formTemplate)
		{
			// With one site, filtering by bien replaces the site, client and agency filters.
			if (_sites.Count() == 1)
			{
				BiensFilter = new DashboardStringFilterViewModel(Business.bien, true)
				{
					GetData = async () => await DashboardAccessor.GetBiensFilters(_reserveIds),
					BuildFilterString = list => BuildStandardFilterString(list, "IdBien")
				};
				Filters.Add(BiensFilter);
				await BiensFilter.LoadVMAsync();
			}
			else
			{
				SitesFilter = new DashboardStringFilterViewModel(Business.site, true)
				{
					GetData = async () => await GetSitesItemsAsync(),
					BuildFilterString = list => BuildStandardFilterString(list, "IdRoot")
				};
				Filters.Add(SitesFilter);
				await SitesFilter.LoadVMAsync();

				Filters.Add(new DashboardStringFilterViewModel(Business.client, true)
				{
					GetData = async () => await GetClientsItems(),
					BuildFilterString = list => BuildStandardFilterString(list, DashboardAccessor.ClientTag)
				});

				Filters.Add(new DashboardStringFilterViewModel(Business.agency, true)
				{
					GetData = GetAgencyItemsAsync,
					BuildFilterString = list => BuildStandardFilterString(list, DashboardAccessor.AgencyTag)
				});
			}

			// Its builder returns nothing, so BuildFiltersString skips it and module filtering
			// goes through BuildOprFilterString and BuildGdcFilterString.
			_modulesFilter = new DashboardStringFilterViewModel(Wording.Skeleton.module, true)
			{
				GetData = async () => await GetModulesItems(),
				BuildFilterString = list => ""
			};
			Filters.Add(_modulesFilter);

			Filters.Add(new DashboardStringFilterViewModel(Business.creationModule, true)
			{
				GetData = async () => await DashboardAccessor.GetCreationModuleNames(_reserveIds),
				BuildFilterString = list => BuildStandardFilterString(list, "CreationModule")
			});

			StatesFilter = new DashboardStringFilterViewModel(Business.stateTitle, true)
			{
				GetData = async () => GetStatesItems(),
				BuildFilterString = list => BuildStandardFilterString(list, "RealState", true)
			};
			Filters.Add(StatesFilter);
			await StatesFilter.LoadVMAsync();

			// Each enabled field adds at most one filter. A custom field adds one only when its id
			// matches a case below, and fields of other types add none.
			foreach (IField field in formTemplate.EnabledFields)
			{
				IReserveFieldValueHelper fieldHelper = ReserveValueHelperFactory.GetHelper(field);
				if (field is CustomField)
				{
					switch (field.Id)
					{
						case "LotFieldId":
							TradesFilter = new DashboardStringFilterViewModel(fieldHelper.GetLabel(), true)
							{
								GetData = async () => await DashboardAccessor.GetTradesNames(_reserveIds),
								BuildFilterString = list => BuildTradesFilterString(list)
							};
							Filters.Add(TradesFilter);
							await TradesFilter.LoadVMAsync();
							break;
						case "EntrepriseFieldId":
							OrganisationsFilter = new DashboardStringFilterViewModel(fieldHelper.GetLabel(), true)
							{
								GetData = async () => await DashboardAccessor.GetOrganisationsNames(_reserveIds),
								BuildFilterString = list => BuildCompaniesFilterString(list)
							};
							Filters.Add(OrganisationsFilter);
							await OrganisationsFilter.LoadVMAsync();
							break;
						case "IntituleFieldId":
							Filters.Add(new DashboardStringFilterViewModel(fieldHelper.GetLabel(), true)
							{
								GetData = async () => await DashboardAccessor.GetStandardFieldValues("Intitule", _reserveIds),
								BuildFilterString = list => BuildStandardFilterString(list, "Intitule")
							});
							break;
						case "ObservationFieldId":
							Filters.Add(new DashboardStringFilterViewModel(fieldHelper.GetLabel(), true)
							{
								GetData = async () => await DashboardAccessor.GetStandardFieldValues("Observations", _reserveIds),
								BuildFilterString = list => BuildStandardFilterString(list, "Observations")
							});
							break;
						case "EtapeFieldId":
							Filters.Add(new DashboardStringFilterViewModel(fieldHelper.GetLabel(), true)
							{
								GetData = async () => await DashboardAccessor.GetStandardFieldValues("Etape", _reserveIds),
								BuildFilterString = list => BuildStandardFilterString(list, "Etape")
							});
							break;
						case "LocalisationFieldId":
							Filters.Add(new DashboardStringFilterViewModel(fieldHelper.GetLabel(), true)
							{
								GetData = async () => await DashboardAccessor.GetStandardFieldValues("Localisation", _reserveIds),
								BuildFilterString = list => BuildStandardFilterString(list, "Localisation")
							});
							break;
						// Only custom fields get a date filter without GetData, since a date range
						// needs no item list.
						case "DateButoirFieldId":
							Filters.Add(new DashboardDateFilterViewModel(fieldHelper.GetLabel(), true)
							{
								BuildFilterString = (from, to) => BuildDateButoirFilterString(from, to)
							});
							break;
						case "PriorityFieldId":
							Filters.Add(new DashboardStringFilterViewModel(fieldHelper.GetLabel(), true)
							{
								GetData = async () => GetPriorityItems(),
								BuildFilterString = list => BuildPriorityFilterString(list)
							});
							break;
					}
				}
				else if (field is DateField)
				{
					// Each iteration captures its own field, so every builder keeps the id of the
					// field it was made for.
					Filters.Add(new DashboardDateFilterViewModel(fieldHelper.GetLabel(), true)
					{
						BuildFilterString = (from, to) => BuildCustomDateFieldFilterString(from, to, field.Id)
					});
				}
				else if (field is StringListField || field is OpenStringListField)
				{
					Filters.Add(new DashboardStringFilterViewModel(fieldHelper.GetLabel(), true)
					{
						GetData = async () => await GetCustomFieldItems(field),
						BuildFilterString = list => BuildCustomFieldFilterString(list, field.Id)
					});
				}
			}

			// The issuer filters come last. Status and type compare numeric codes, while the
			// issuer name is compared as text.
			Filters.Add(new DashboardStringFilterViewModel(Business.issuer, true)
			{
				GetData = async () => await DashboardAccessor.GetIssuersNames(_reserveIds),
				BuildFilterString = list => BuildStandardFilterString(list, "IssuerName")
			});
			Filters.Add(new DashboardStringFilterViewModel(Business.issuerStatus, true)
			{
				GetData = async () => GetIssuerStatusItems(),
				BuildFilterString = list => BuildStandardFilterString(list, "IssuerStatus", true)
			});
			Filters.Add(new DashboardStringFilterViewModel(Business.issuerType, true)
			{
				GetData = async () => GetIssuerTypeItems(),
				BuildFilterString = list => BuildStandardFilterString(list, "IssuerType", true)
			});
		}
	}
}
