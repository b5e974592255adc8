/*
 * Wraps a SiteMinute for list display and for actions on it. Name writes straight through to the
 * wrapped minute, while Date comes from the SiteMinuteInfos loaded by LoadVMAsync. The single
 * secondary action is a delete entry bound to the command passed in. LoadVMAsync must run before
 * ValidateMinuteInfosAsync, because that method uses MinuteInfos without a null check.
 */
using SolbeRia.XForms.SDK.Controls.Buttons.DropDown;
using SolbeRia.XForms.SDK.Utils;

using BatMobile.Database;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Utils;
using BatMobile.Wording;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using BatMobile.Site.CompteRendu.Models.Archive;
using BatMobile.Skeleton.Utils;
using MoreLinq;
using BatMobile.Skeleton.Save;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Skeleton.Synchronization;
using BatMobile.Database.Accessors;
using BatMobile.SDK.Serialization;
using BatMobile.Site.CompteRendu.Assignation;
using SolbeRia.PCL.SDK.Utils;
using BatMobile.Site.CompteRendu.Synchronization;

namespace BatMobile.Site.CompteRendu
{
    public class SiteMinuteViewModel : ObservableObject
    {
        /// <summary>
        /// Backing field for CanProfileEdit, so that setting it also raises a change notification.
        /// </summary>
        private bool _canProfileEdit;

        public SiteMinuteInfos MinuteInfos { get; private set; }
        public SiteMinute SiteMinute { get; private set; }

        /// <summary>
        /// Changes the wrapped minute in memory only; nothing is saved here.
        /// </summary>
        public string Name
        {
            get => SiteMinute.Name;
            set
            {
                SiteMinute.Name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public bool CanProfileEdit
        {
            get => _canProfileEdit;
            set
            {
                _canProfileEdit = value;
                OnPropertyChanged(nameof(CanProfileEdit));
            }
        }

        /// <summary>
        /// Stays null until LoadVMAsync has run, and also when no infos record is found for
        /// SiteMinuteInfosId.
        /// </summary>
        public DateTime? Date => MinuteInfos?.Date;

        public ObservableCollection<DropDownItem> SecondaryActions { get; private set; }

        /// <summary>
        /// The delete entry receives this view model as its parameter, so the shared command knows
        /// which minute to delete.
        /// </summary>
        public SiteMinuteViewModel(SiteMinute siteMinute, MutexAsyncCommand<SiteMinuteViewModel> _deleteCRCommand, bool canProfileEdit)
        {
            SiteMinute = siteMinute;
            CanProfileEdit = canProfileEdit;
            SecondaryActions = new ObservableCollection<DropDownItem>
            {
                new DropDownItem(Business.delete, _deleteCRCommand, this)
            };
        }

        /// <summary>
        /// Uses GetAsync, so a missing infos record is not created. Date is then raised so that
        /// bindings read the newly loaded value.
        /// </summary>
        public async Task LoadVMAsync()
        {
            MinuteInfos = await LazySerialization.GetAsync<SiteMinuteInfos>(SiteMinute.SiteMinuteInfosId).NoSync();
            OnPropertyChanged(nameof(Date));
        }
        
        /// <summary>
        /// Re-raises Date and Name after the values were changed elsewhere, for example by an edit
        /// made through the list.
        /// </summary>
        public void RefreshUpdatedValuesFromList()
        {
            OnPropertyChanged(nameof(Date));
            OnPropertyChanged(nameof(Name));
        }

        public async Task ArchiveAsync()
        {
            ArchivedSiteMinute archivedSiteMinute = await ArchivedSiteMinute.CreateNewArchivedSiteMinuteFromAsync(SiteMinute).NoSync();
            await archivedSiteMinute.Save().NoSync();
        }

        /// <summary>
        /// Rolls the infos forward to the next meeting. For example, ReportNumber 3 with NextDate
        /// on the 10th in Date mode becomes report 4 dated the 10th, with NextDate moved to the
        /// 17th. In any other mode, NextDate is kept as it is.
        /// </summary>
        public async Task ValidateMinuteInfosAsync()
        {
            MinuteInfos.ReportNumber = MinuteInfos.ReportNumber + 1;
            MinuteInfos.Date = MinuteInfos.NextDate;
            if (MinuteInfos.NextDateMode == DateModes.Date)
            {
                MinuteInfos.NextDate = MinuteInfos.NextDate.AddDays(7);
            }
            MinuteInfos.Time = MinuteInfos.NextTime;
            MinuteInfos.Location = MinuteInfos.NextLocation;

            // These names match the nameof keys that SiteMinuteInfos passes to GetSubSection, so
            // each change set is attached to the correct presence subsection.
            var presenceTypes = new List<(string, IEnumerable<AssignationMetadata>)>
            {
                ("RolesPresenceSubSection", MinuteInfos.RolesMetadata),
                ("LotsPresenceSubSection", MinuteInfos.LotsMetadata),
            };
            await presenceTypes.ForEachAsync(async presenceType =>
            {
                AssignationMetadataChangesDto assignationsChanges =  await MinutesAccessor.GetOrCreateAssignationsChangesForSubSectionAsync(SiteMinute.IdRoot, SiteMinute.Id, SiteMinute.SiteMinuteInfosId, presenceType.Item1);
                
                // Each assignation is validated in place first, then a clone of it is recorded in
                // the change set. The change set is saved for import once all assignations of that
                // type are done.
                presenceType.Item2.ForEach(assignation =>
                {
                    assignation.Validate();
                    assignationsChanges.AddOrReplaceEditedElement(assignation.Clone());
                });
                await assignationsChanges.SaveForImport();
            });
           
            // The infos are saved only after both presence change sets have been written.
            await MinuteInfos.Save().NoSync();
        }
    }
}
