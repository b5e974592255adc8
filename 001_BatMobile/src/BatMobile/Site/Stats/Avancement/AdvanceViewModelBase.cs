/*
 * Base for progress view models: it holds an observable IsCounting flag, defaults the advance mode
 * to ByStatus, leaves loading to SetAvancementAsync with its item factory and cancellation token,
 * and caps displayed counts.
 */
namespace BatMobile.Site.Stats.Avancement
{
	using System;
	using System.Threading;
	using System.Threading.Tasks;
	using SolbeRia.XForms.SDK.Utils;

	public abstract class AdvanceViewModelBase : ObservableObject
	{
        /// <summary>
        /// Nombre maximum quand on sait pas combien y aura
        /// </summary>
        public static readonly int CountLimit = 9999;

        private bool _isCounting;
        public bool IsCounting {
            get => _isCounting;
            set {
                _isCounting = value;
                OnPropertyChanged(nameof(IsCounting));
            }
        }

        public virtual AdvanceMode AdvanceMode => AdvanceMode.ByStatus;

        public abstract Task SetAvancementAsync(Func<Task<System.Collections.IEnumerable>> getItems, CancellationToken ct = default);

        protected string GetShownCount(int count)
        {
            // Counts above CountLimit are clamped, so 12000 shows as "9999" and 42 shows as "42".
            return Math.Min(count, CountLimit).ToString();
        }
	}
}
