/*
 * Backs the payment tab: amounts, bank, observations and payment mode are read and written
 * straight through the shared _planInfos, and each setter notifies the view and calls
 * OnValuesChanged only on a real change. Initialize must run before the commands and the mode list
 * exist. The final funds call PDF is handled as a small session log: picking a file caches it
 * under a fresh name and logs Added, and deleting logs Deleted. ValidateEditionAsync pushes every
 * field to the editor, purges cached files logged as Deleted, then saves. CancelEditionAsync
 * purges cached files logged as Added that are not the saved one.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Services;
using BatMobile.SDK.Utils;
using BatMobile.SkeletonImpl.Users;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Obvobex.Synchronization;
using BatMobile.Skeleton.Edition;
using BatMobile.Structure.Models.Affectations;
using BatMobile.Synchronization.Services.PlanInfos;
using BatMobile.SDK.Controls.PhotoGallery;
using BatMobile.Utils;
using BatMobile.Wording;
using Xamarin.Forms;
using System.IO;
using BatMobile.Skeleton;
using Xamarin.Essentials;
using SolbeRia.PCL.ResourceBringer;
using SolbeRia.XForms.SDK.Utils;
using System.Collections.Generic;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Obvobex.Paiement
{
	public class PaiementTabViewModel : TabViewModelBase
	{
		/// <summary>
		/// Selected list entry, kept apart from the ModePaiement enum that lives in _planInfos.
		/// </summary>
		private ModePaiementViewModel _selectedModePaiement;

		#region Properties

		public virtual string MontantTotal
		{
			get => _planInfos.MontantTotal;
			set
			{
				// Skipping equal values avoids redundant notifications and a spurious
				// OnValuesChanged when the view writes back the same text.
				if (!string.Equals(_planInfos.MontantTotal, value))
				{
					_planInfos.MontantTotal = value;
					OnPropertyChanged(nameof(MontantTotal));
					OnValuesChanged();
				}
			}
		}

		public virtual string Montant
		{
			get => _planInfos.Montant;
			set
			{
				if (!string.Equals(_planInfos.Montant, value))
				{
					_planInfos.Montant = value;
					OnPropertyChanged(nameof(Montant));
					OnValuesChanged();
				}
			}
		}

		public virtual string Banque
		{
			get => _planInfos.Banque;
			set
			{
				if (!string.Equals(_planInfos.Banque, value))
				{
					_planInfos.Banque = value;
					OnPropertyChanged(nameof(Banque));
					OnValuesChanged();
				}
			}
		}

		public virtual string ObservationsPaiement
		{
			get => _planInfos.ObservationsPaiement;
			set
			{
				if (!string.Equals(_planInfos.ObservationsPaiement, value))
				{
					_planInfos.ObservationsPaiement = value;
					OnPropertyChanged(nameof(ObservationsPaiement));
					OnValuesChanged();
				}
			}
		}

		public virtual string ModePaiementString
		{
			get => _planInfos.ModePaiementString;
			set
			{
				if (!string.Equals(_planInfos.ModePaiementString, value))
				{
					_planInfos.ModePaiementString = value;
					OnPropertyChanged(nameof(ModePaiementString));
					OnValuesChanged();
				}
			}
		}

		public virtual ModePaiement ModePaiement
		{
			get => _planInfos.ModePaiement;
			set
			{
				// The static object Equals boxes both enum values and compares them by value.
				if (!Equals(_planInfos.ModePaiement, value))
				{
					_planInfos.ModePaiement = value;
					OnPropertyChanged(nameof(ModePaiement));
					OnValuesChanged();
				}
			}
		}

		public ObservableCollection<ModePaiementViewModel> ModesPaiement { get; set; }

		public ModePaiementViewModel SelectedModePaiement
		{
			get => _selectedModePaiement;
			set
			{
				// A null selection falls back to the first list entry; First throws if the list
				// exists but is empty.
				_selectedModePaiement = value ?? (ModesPaiement?.First());
				// The enum is taken from value itself, so a null value sets ModePaiement to
				// CHEQUE.
				ModePaiement = value?.ModePaiement ?? ModePaiement.CHEQUE;
				OnPropertyChanged("SelectedModePaiement");
				OnPropertyChanged(nameof(IsSelectedModePaiementOther));
			}
		}

		/// <summary>
		/// Requires SelectedModePaiement to be set, which Initialize does.
		/// </summary>
		public bool IsSelectedModePaiementOther => SelectedModePaiement.ModePaiement == ModePaiement.OTHER;

		public virtual string AppelFondsFinal
		{
			// Holds the attached PDF's file name; null means no file is attached.
			get => _planInfos.AppelFondsFinal.FileName;
			set
			{
				if (!string.Equals(_planInfos.AppelFondsFinal.FileName, value))
				{
					_planInfos.AppelFondsFinal.FileName = value;
					OnPropertyChanged(nameof(AppelFondsFinal));
					OnPropertyChanged(nameof(AppelFondsFinalString));
					OnValuesChanged();
					// All three commands depend on whether a file name exists, so their CanExecute
					// is re-evaluated; the null checks cover a setter call made before Initialize
					// creates them.
					DeleteAppelFondsFinalCommand?.ChangeCanExecute();
					OpenAppelFondsFinalCommand?.ChangeCanExecute();
					SelectNewAppelFondsFinalCommand?.ChangeCanExecute();
				}
			}
		}

		/// <summary>
		/// Gives the display label only when a file is attached, and null otherwise.
		/// </summary>
		public virtual string AppelFondsFinalString => _planInfos?.AppelFondsFinal.FileName == null ? null : Wording.Business.appelFondsFinalPdf;

		public virtual bool CanEditAppelFondsFinal => true;

		public override bool IsVisible
		{
			// The tab is hidden for the PARTIES_COMMUNES bien type; without _planInfos only the
			// base visibility applies.
			get => base.IsVisible && (_planInfos == null || _planInfos.BienType != BienEnum.PARTIES_COMMUNES);
			set => base.IsVisible = value;
		}

		public List<GalleryAction> AppelFondsFinalHistory { get; set; }

		public MutexAsyncCommand SelectNewAppelFondsFinalCommand { get; set; }
		public MutexAsyncCommand OpenAppelFondsFinalCommand { get; set; }
		public MutexAsyncCommand DeleteAppelFondsFinalCommand { get; set; }

		#endregion

		#region Constructor

		public PaiementTabViewModel(PartBaseModel part, PlanInfos planInfos, PlanInfosEditor planInfosEditor, IAccessService accessService) : base(part, planInfos, planInfosEditor, accessService)
		{
		}

		public PaiementTabViewModel(PartBaseModel part, IAccessService accessService) : base(part, accessService)
		{
		}

		#endregion

		#region Private methods

		/// <summary>
		/// The user picks one PDF, and a cancelled pick returns null and does nothing. The stream
		/// is disposed once cached, and any exception is swallowed so the command ends quietly.
		/// </summary>
		private async Task SelectNewAppelFondsFinalAsync()
		{
			try
			{
				FileResult newFile = await FilePicker.PickAsync(new PickOptions() { FileTypes = FilePickerFileType.Pdf });
				if (newFile != null)
				{
					using (Stream newFileStream = await newFile.OpenReadAsync())
					{
						await ModifyAppelFondsFinalAsync(newFileStream);
					}
				}
			}
			catch (Exception)
			{
			}

		}

		#endregion

		#region Override and abstract implementations

		protected override void Initialize()
		{
			AppelFondsFinalHistory = new List<GalleryAction>();
			// One view model per ModePaiement enum value.
			ModesPaiement = new ObservableCollection<ModePaiementViewModel>(Enum.GetValues(typeof(ModePaiement)).Cast<ModePaiement>().Select(mp => new ModePaiementViewModel(mp)));
			// FirstOrDefault can return null, in which case the setter falls back to the first
			// entry.
			SelectedModePaiement = ModesPaiement.FirstOrDefault(mp => mp.ModePaiement == ModePaiement);

			// Select needs no file and edit rights, and delete needs a file and edit rights. Open
			// only needs a file, so read-only users can still view it.
			SelectNewAppelFondsFinalCommand = new MutexAsyncCommand(SelectNewAppelFondsFinalAsync, () => AppelFondsFinal == null && IsEditable);
			DeleteAppelFondsFinalCommand = new MutexAsyncCommand(DeleteAppelFondsFinalAsync, () => AppelFondsFinal != null && IsEditable);
			OpenAppelFondsFinalCommand = new MutexAsyncCommand(OpenAppelFondsFinalAsync, () => AppelFondsFinal != null);
		}

		/// <summary>
		/// Only select and delete read IsEditable; open does not, so it is not refreshed here.
		/// </summary>
		protected override void IsEditableChanged()
		{
			SelectNewAppelFondsFinalCommand?.ChangeCanExecute();
			DeleteAppelFondsFinalCommand?.ChangeCanExecute();
		}

		/// <summary>
		/// Nothing to load; returns a completed task.
		/// </summary>
		protected override Task LoadVMAsync()
		{
			return Task.FromResult(true);
		}

		protected override async Task ComputeIsEditableAsync(IAffectationsSource affectationSource)
		{
			await base.ComputeIsEditableAsync(affectationSource);
			// The base result is computed first; when it is false, the && short-circuits and the
			// payment permission is never queried.
			IsEditable = IsEditable && await PermissionsController.CanEditObvobexPaymentAsync(affectationSource, _accessService.ModuleContext);
		}

		protected override async Task ComputeIsVisibleAsync(IAffectationsSource affectationsSource)
		{
			await base.ComputeIsVisibleAsync(affectationsSource);
			// Same pattern as editability, using the payment access permission.
			IsVisible = IsVisible && await PermissionsController.CanAccessObvobexPaymentAsync(affectationsSource, _accessService.ModuleContext);
		}

		/// <inheritdoc />
		public override bool HasChanged(PlanInfos source)
			=> !(Montant.CheckStringsEquality(source.Montant)
			&& MontantTotal.CheckStringsEquality(source.MontantTotal)
			&& Banque.CheckStringsEquality(source.Banque)
			&& ObservationsPaiement.CheckStringsEquality(source.ObservationsPaiement)
			&& ModePaiementString.CheckStringsEquality(source.ModePaiementString)
			&& AppelFondsFinal.CheckStringsEquality(source.AppelFondsFinal.FileName))
			|| source.ModePaiement != ModePaiement;

		/// <inheritdoc />
		public override async Task ValidateEditionAsync(PlanInfos source)
		{
			// When nothing differs from source, neither the editor nor the cache is touched.
			if (HasChanged(source))
			{
				// Every field is pushed, not only the changed ones.
				_planInfosEditor.SetMontant(Montant);
				_planInfosEditor.SetMontantTotal(MontantTotal);
				_planInfosEditor.SetBanque(Banque);
				_planInfosEditor.SetModePaiement(ModePaiement);
				_planInfosEditor.SetModePaiementString(ModePaiementString);
				_planInfosEditor.SetObservationsPaiement(ObservationsPaiement);
				_planInfosEditor.SetAppelFondsFinal(AppelFondsFinal);

				//Deletion cache file if needed 
				foreach (var action in AppelFondsFinalHistory)
				{
					// Removes the cached copy of each file deleted this session, unless that name
					// is again the current file.
					if (action.Action == GalleryPossibleAction.Deleted && action.FileName != AppelFondsFinal)
					{
						string appelFondsFinalAttachmentKey = new AppelFondsFinalService(source.IdRoot, source.IdParent, source.Id).GetAttachmentKey(action.FileName);
						await ResourceBringerService.Instance.DeleteFileFromCacheAsync(
							   appelFondsFinalAttachmentKey,
							   ResourceFormat.NONE);
					}
				}

				// Saves only after the cache cleanup has finished.
				await _planInfosEditor.SaveChangesAsync().NoSync();
			}
		}

		/// <inheritdoc />
		public override async Task CancelEditionAsync(PlanInfos source)
		{
			//Deletion cache file if needed 
			foreach (var action in AppelFondsFinalHistory)
			{
				// Removes cached files added this session unless one is the file stored in source.
				// Deleted entries are skipped because the saved file was never removed.
				if (action.Action == GalleryPossibleAction.Added && action.FileName != source.AppelFondsFinal.FileName)
				{
					string appelFondsFinalAttachmentKey = new AppelFondsFinalService(source.IdRoot, source.IdParent, source.Id).GetAttachmentKey(action.FileName);
					await ResourceBringerService.Instance.DeleteFileFromCacheAsync(
						   appelFondsFinalAttachmentKey,
						   ResourceFormat.NONE);
				}
			}
		}
		#endregion

		public async Task OpenAppelFondsFinalAsync()
		{
			// Does nothing when no file is attached.
			if (AppelFondsFinal != null)
			{
				AppelFondsFinalService appelFondsFinalService = new AppelFondsFinalService(_planInfos.IdRoot, _planInfos.IdParent, _planInfos.Id);
				// Fetches the file by its attachment key and relative URL, both derived from the
				// plan's three ids and the file name.
				BringResourceResult result = await ResourceBringerService.Instance.BringResourceFileAsync(
					appelFondsFinalService.GetAttachmentKey(AppelFondsFinal),
					appelFondsFinalService.GetAttachmentRelativeUrl(AppelFondsFinal),
					ResourceOutputFormat.ORIGINAL,
					BringResourceErrorHandling.ShowsMessages);

				// An unavailable resource ends the command here without opening anything.
				if (result.ResourceAvailable)
				{
					try
					{
						await DependencyService.Get<IUriOpener>(DependencyFetchTarget.GlobalInstance).OpenUri(result.ResourcePath);
					}
					catch (Exception x)
					{
						// Failures while opening are reported to the user with the exception
						// message.
						await Messager.MessageAsync(Wording.Ged.openDocErrorTitle, string.Format(Wording.Ged.openDocErrorMsg, x.Message), Wording.Skeleton.ok);
					}
				}
			}
		}

		public async Task DeleteAppelFondsFinalAsync()
		{
			// Proceeds only on "yes". The Deleted entry is logged before the name is cleared so
			// validation can later purge the cache.
			if (await Messager.MessageAsync(string.Empty, Wording.Skeleton.deleteFileConfirm, Wording.Skeleton.yes, Wording.Skeleton.no))
			{
				AppelFondsFinalHistory.Add(new GalleryAction(AppelFondsFinal, GalleryPossibleAction.Deleted));
				AppelFondsFinal = null;
			}
		}

		public async Task ModifyAppelFondsFinalAsync(Stream source)
		{
			if (source != null)
			{
				// A GUID-based name cannot clash with earlier attachments of the same plan.
				string newGuid = $"{Guid.NewGuid()}.pdf";
				string appelFondsFinalAttachmentKey = new AppelFondsFinalService(_planInfos.IdRoot, _planInfos.IdParent, _planInfos.Id).GetAttachmentKey(newGuid);
				// Caching comes before logging Added, so every Added entry has a cached file for
				// Cancel to purge. Setting AppelFondsFinal last refreshes the commands.
				await ResourceBringerService.Instance.SaveDataToCacheAsync(appelFondsFinalAttachmentKey, source);
				AppelFondsFinalHistory.Add(new GalleryAction(newGuid, GalleryPossibleAction.Added));
				AppelFondsFinal = newGuid;
			}
		}

		public void RefreshVisibility()
		{
			// Re-raises IsVisible, which also depends on _planInfos.BienType, so the view re-reads
			// it.
			OnPropertyChanged(nameof(IsVisible));
		}
	}
}
