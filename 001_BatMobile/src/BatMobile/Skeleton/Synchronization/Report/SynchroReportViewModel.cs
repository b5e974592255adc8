/*
 * Builds the summary shown after a synchronization run from an optional global exception and the
 * per-site results. The constructor computes everything once: the successful site count, the
 * failed sites reduced to one error per site id, and the plan counts. Formatted message properties
 * are built from these values. Only IsSiteDetailsVisible changes later, through the toggle
 * command. The derived properties have no setters and raise no notifications.
 */
namespace BatMobile.Skeleton.Synchronization.Report
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using BatMobile.Skeleton.Synchronization.Sites;

    using SolbeRia.XForms.SDK.Utils;

    using Wording = BatMobile.Wording;
    
    using Xamarin.Forms;

    public class SynchroReportViewModel : ObservableObject
    {
        private int _successCount;

        private int _plansSuccessCount;

        private int _plansTotalCount;

        private bool _isSiteDetailsVisible;

        public ErrorItemViewModel GenericError { get; set; }

        public ObservableCollection<ErrorItemViewModel> SitesError { get; set; }

        public string SuccessMessage
        {
            get
            {
                // The plural wording is used only above one success, so zero and one both use the
                // singular format.
                return string.Format(_successCount > 1 ? Wording.Skeleton.synchroReportSuccessPlur : Wording.Skeleton.synchroReportSuccessSing, _successCount);
            }
        }

        public string PlansMessage
        {
            get
            {
                return string.Format(Wording.Skeleton.countSynchronizedPlans, this._plansSuccessCount, this._plansTotalCount);
            }
        }

        public bool AnyPlans
        {
            get
            {
                return _plansTotalCount > 0;
            }
        }

        public bool AnyErrors
        {
            get
            {
                return this.SitesError.Count > 0;
            }
        }

        public string SitesErrorMessage
        {
            get
            {
                string errorMessage;
                // The null-conditional guards a SitesError set to null through its public setter.
                // Three errors give the plural format filled with 3, while one error gives the
                // singular text followed by a space.
                if (this.SitesError?.Any() == true)
                {
                    errorMessage = SitesError.Count > 1 ? string.Format(Wording.Skeleton.synchroReportErrorPlur, SitesError.Count) : Wording.Skeleton.synchroReportError + " ";
                }
                else
                {
                    errorMessage = Wording.Skeleton.synchroReportNoError;
                }

                return errorMessage;
            }
        }


        public bool IsGenericErrorVisible
        {
            get
            {
                return this.GenericError != null;
            }
        }

        public bool AnyGlobalErrors
        {
            get
            {
                return this.IsGenericErrorVisible || this.AnyErrors;
            }
        }

        public bool IsSiteDetailsVisible
        {
            get
            {
                return _isSiteDetailsVisible;
            }

            set
            {
                _isSiteDetailsVisible = value;
                OnPropertyChanged();
            }
        }

        public Command ToggleSiteDetailsVisibilityCommand { get; set; }

        public SynchroReportViewModel(Exception genericException, IEnumerable<SiteSynchronizationResult> results)
        {

            if (genericException != null)
            {
                // The empty site name marks this error as global rather than tied to a site.
                this.GenericError = ErrorItemViewModel.BuildErrorVMFromException(genericException, string.Empty);
            }

            // Failed results are grouped by site id, and only the first of each group is kept. Two
            // failures of the same site therefore produce a single error item, named from
            // SiteInfos or left empty.
            this.SitesError = new ObservableCollection<ErrorItemViewModel>(
                            results.Where(r => !r.IsSuccessfull())
                          .GroupBy(r => r.Chantier.Id)
                          .Select(r => r.First())
                          .Select(
                              r =>
                              ErrorItemViewModel.BuildErrorVMFromException(
                                  r.Exception,
                                  r.Chantier?.SiteInfos?.Name ?? string.Empty)));

            // Successes are counted per result without grouping, so two successful results for one
            // site count as 2.
            this._successCount = results.Where(r => r.IsSuccessfull()).Count();

            var plansResults = results.SelectMany(ssr => ssr.PlanResults).ToList();

            // Canceled plans are left out of the total, and only Successfull plans count as
            // successes. Statuses Successfull, Canceled and any other status give a total of 2 and
            // a success count of 1.
            this._plansTotalCount = plansResults.Count(pr => pr.Status != SiteSynchronizationResultStatus.Canceled);

            this._plansSuccessCount = plansResults.Count(pr => pr.Status == SiteSynchronizationResultStatus.Successfull);

            // The command flips IsSiteDetailsVisible, whose setter raises the change notification.
            this.ToggleSiteDetailsVisibilityCommand = new Command(this.ToggleSiteDetailsVisibility);
        }

        private void ToggleSiteDetailsVisibility(object obj)
        {
            this.IsSiteDetailsVisible = !this.IsSiteDetailsVisible;
        }
    }
}
