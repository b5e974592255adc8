using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Modules;
using BatMobile.SDK.Controls.PhotoGallery;
using BatMobile.SDK.Utils;
using BatMobile.Site.Assignation;
using BatMobile.Site.Models;
using BatMobile.Site.Reserve.Base;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Save;
using SolbeRia.PCL.SDK.Observable;

namespace BatMobile.Site.Reserve
{
    /// <summary>
    /// View model of one reserve: its values read from and written to the model, with a change
    /// notice on each write, and its photos split into the untagged and the subcontractor ones.
    /// </summary>
    public abstract class ReserveViewModelBase : PageSkeletonViewModelBase
    {
        protected ModuleContext _moduleContext;
        protected bool _isLoaded;

        public ReserveViewModelBase(ReserveModelBase model, ModuleContext moduleContext)
        {
            Model = model;
            _moduleContext = moduleContext;
        }

        public ReserveModelBase Model { get; protected set; }

        /// <summary>The reserve's page is known by the reserve's id.</summary>
        public override string NavigationId => Model?.Id;

        public ObservableCollectionExtended<IGalleryPhoto> Photos { get; set; }
        public CollectionViewSource<IGalleryPhoto> NonSTPhotos { get; set; }
        public CollectionViewSource<IGalleryPhoto> STPhotos { get; set; }

        public virtual bool IsEditable { get; set; }

        public string Title => Wording.Business.reserve;
        public int Number => Model.Number;
        public string NumberPresentation => $"{Wording.Skeleton.number}{Model.Number}";
        public string ParentName => Model.GetParentProject()?.Label;
        public string EntrepriseName => Model.EntrepriseName;
        public string LotEntreprise => string.Join(" / ", new[] { Model.LotName, Model.EntrepriseName }.Where(s => !string.IsNullOrEmpty(s)));
        public string DateButoirValue => Model.DateButoirValue;

        public virtual int State { get => Model.State; set { Model.State = value; OnPropertyChanged(nameof(State)); } }
        public virtual string Intitule { get => Model.Intitule; set { Model.Intitule = value; OnPropertyChanged(nameof(Intitule)); } }
        public virtual string Etape { get => Model.Etape; set { Model.Etape = value; OnPropertyChanged(nameof(Etape)); } }
        public virtual string Localisation { get => Model.Localisation; set { Model.Localisation = value; OnPropertyChanged(nameof(Localisation)); } }
        public virtual string Observations { get => Model.Observations; set { Model.Observations = value; OnPropertyChanged(nameof(Observations)); } }
        public virtual string SousTraitantCommentaire { get => Model.SousTraitantCommentaire; set { Model.SousTraitantCommentaire = value; OnPropertyChanged(nameof(SousTraitantCommentaire)); } }
        public virtual ITacheChantier Tache { get => Model.Tache; set { Model.Tache = value; OnPropertyChanged(nameof(Tache)); } }
        public virtual LotChantierModel Lot { get => Model.Lot; set { Model.Lot = value; OnPropertyChanged(nameof(Lot)); OnPropertyChanged(nameof(LotEntreprise)); } }
        public virtual EntrepriseModel Entreprise { get => Model.Entreprise; set { Model.Entreprise = value; OnPropertyChanged(nameof(Entreprise)); OnPropertyChanged(nameof(EntrepriseName)); } }
        public DateTime DateButoir { get => Model.DateButoir; set { Model.DateButoir = value; OnPropertyChanged(nameof(DateButoir)); OnPropertyChanged(nameof(DateButoirValue)); } }
        public virtual DateButoirModes DateButoirMode { get => Model.DateButoirMode; set { Model.DateButoirMode = value; OnPropertyChanged(nameof(DateButoirMode)); OnPropertyChanged(nameof(DateButoirValue)); } }

        /// <summary>
        /// The values are read from the model as they are shown, so there is nothing more to load
        /// here; the reserve view models load what they add.
        /// </summary>
        protected override Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default) => Task.CompletedTask;

        /// <summary>
        /// Builds the photos from the model's enclosures on the first call only; later calls keep
        /// the collections (and what was added to them).
        /// </summary>
        protected async Task InitPhotosAsync()
        {
            if (Photos != null)
                return;
            Photos = new ObservableCollectionExtended<IGalleryPhoto>(Model.GetPieceJointes().Select(pj => new PieceJointeViewModel(Model, pj)));
            NonSTPhotos = new CollectionViewSource<IGalleryPhoto>(Photos, p => (p as PieceJointeViewModel).PJ.IsUntagged());
            STPhotos = new CollectionViewSource<IGalleryPhoto>(Photos, p => (p as PieceJointeViewModel).PJ.IsSTPhoto());
            await NonSTPhotos.InitAsync();
            await STPhotos.InitAsync();
            OnPropertyChanged(nameof(Photos));
        }
    }
}
