/*
 * Abstract view model for a photo tile that shows one site part. It holds the part and its site,
 * and runs OpenAsync through a mutex-wrapped command. It also lazily builds a progress view model
 * that subclasses fill asynchronously. Reading Avancement creates that model and starts a refresh,
 * and ResetAvancement discards it so the next read rebuilds it.
 */
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Stats.Avancement;
using BatMobile.SDK.Controls.Tile;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BatMobile.Site.Decoupage.Tile
{
    public abstract class DecoupageBaseTileViewModel : PhotoTileViewModelBase
    {
        /// <summary>
        /// Passed to every refresh. The default token never cancels, so refreshes can only be
        /// cancelled once SetCancellationToken has supplied another token.
        /// </summary>
        protected CancellationToken _updateCt = default;

        public DecoupageBaseTileViewModel(PartBaseModel item, SiteModel site) : base(item)
        {
            Site = site;
            OpenCommand = new MutexAsyncCommand(OpenAsync);
        }

        public abstract int TypeOrder { get; }

        public SiteModel Site { get; set; }
        public PartBaseModel Model => _iIllustratedDoc as PartBaseModel;
        public override string DefaultPhoto => "vignette_chantier.png";

        public override string Title => Model.Label;

        public override string Description => String.Empty;

        public bool IsCounting => _avancement?.IsCounting ?? false;


        public AdvanceViewModelBase Avancement
        {
            get
            {
                if (_avancement == null)
                {
                    _avancement = GetNewAvancement();
                    // The refresh starts without being awaited, so the getter returns the new
                    // model before the subclass has filled it.
                    _ = UpdateAvancement();
                }
                return _avancement;
            }
        }

        protected override Skeleton.Model.PieceJointe GetPieceJointe()
        {
            return Model?.Photo;
        }

        protected bool _isAvancementComputing = false;
        protected AdvanceViewModelBase _avancement;
        protected abstract AdvanceViewModelBase GetNewAvancement();
        protected abstract Task SetAvancement(CancellationToken token);
        public abstract Task OpenAsync();

        public virtual async Task UpdateAvancement()
        {
            // A call made while a refresh is running returns at once instead of queuing. A
            // cancelled refresh ends quietly, and the flag is cleared either way.
            if (!_isAvancementComputing)
            {
                _isAvancementComputing = true;
                try
                {
                    await SetAvancement(_updateCt);
                }
                catch (OperationCanceledException) { }
                finally
                {
                    _isAvancementComputing = false;
                }
            }
        }

        public void ResetAvancement()
        {
            _avancement = null;
            // Bound views then read Avancement again, which builds and refreshes a fresh model.
            OnPropertyChanged(nameof(Avancement));
        }

        public void SetCancellationToken(CancellationToken ct)
        {
            _updateCt = ct;
        }
    }
}
