/*
 * Keeps a bindable list of working-area view models and, alongside it, one point list per area in
 * AreasPoints. Every change to Areas goes through OnAreasCollectionChanged, which keeps
 * AreasPoints in step and raises a HasAreas change. LoadVMAsync clears the list and refills it
 * from a plan. When an area is removed, its point list is found by matching the points, not by
 * reference.
 */
using Humanizer;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Site.Plan.WorkingAreas
{
    public class WorkingAreasViewModel : ObservableObject
    {
        public ObservableCollection<WorkingAreaViewModel> Areas { get; protected set; }

        /// <summary>
        /// Utilisé pour afficher l'intégralité des zones de travail.
        /// Pour calculer le centre de l'image, il faut une liste de points. Ainsi, on a besoin de créer n listes de points (n pour le nombre de zones).
        /// </summary>
        public ObservableCollection<List<Point>> AreasPoints { get; protected set; }

        public bool HasAreas => Areas.Count > 0;

        public WorkingAreasViewModel()
        {
            AreasPoints = new ObservableCollection<List<Point>>();

            Areas = new ObservableCollection<WorkingAreaViewModel>();
            Areas.CollectionChanged += new WeakEventHandler<NotifyCollectionChangedEventArgs>(OnAreasCollectionChanged).Handler;
        }

        private void OnAreasCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Clear raises Reset with no OldItems, so the point lists cannot be matched one by one
            // and are all dropped.
            if (e.Action.Equals(NotifyCollectionChangedAction.Reset))
            {
                AreasPoints.Clear();
                OnPropertyChanged(nameof(HasAreas));
            }
            else
            {
                if (e.NewItems != null)
                {
                    foreach (var item in e.NewItems)
                    {
                        if (item is WorkingAreaViewModel areaVM)
                        {
                            // A new list is built from the area's points at the moment of adding,
                            // so later changes to Area.Points do not show up here.
                            AreasPoints.Add(areaVM.Points.ToList());
                        }
                    }
                }

                if (e.OldItems != null)
                {
                    foreach (var item in e.OldItems)
                    {
                        if (item is WorkingAreaViewModel areaVM)
                        {
                            // A negative index means no stored list matched, and nothing is
                            // removed.
                            var indexOfAreaInPoints = IndexOfAreaInPoints(areaVM);

                            if (indexOfAreaInPoints >= 0)
                            {
                                AreasPoints.RemoveAt(indexOfAreaInPoints);
                            }
                        }
                    }
                }

                OnPropertyChanged(nameof(HasAreas));
            }
        }

        private int IndexOfAreaInPoints(WorkingAreaViewModel? areaVM)
        {
            if (areaVM is null)
            {
                return -1;
            }

            // Order is ignored: a stored list [(0,0),(2,2)] matches an area whose points are
            // (2,2),(0,0), because the counts agree and each stored point is found.
            var list = AreasPoints.FirstOrDefault(liste => liste.Count is var nbPointsListe && nbPointsListe == areaVM.Points.Count() && liste.TrueForAll(point => areaVM.Points.Contains(point)));

            if (list is { })
            {
                return AreasPoints.IndexOf(list);
            }

            return -1;
        }

        public async Task LoadVMAsync(Decoupage.Model.PlanModel plan)
        {
            // This Clear runs before the awaits, so the view shows no areas while loading.
            Areas.Clear();
            var areas = await plan.GetWorkingAreasAsync();
            if (areas != null)
            {
                // The plan yields a container that is awaited again for the areas themselves; if
                // the container is null, Areas stays empty.
                foreach (var area in await areas.GetWorkingAreasAsync())
                {
                    // Each Add appends that area's point list and raises a HasAreas change.
                    Areas.Add(new WorkingAreaViewModel(area));
                }
            }
        }
    }
}
