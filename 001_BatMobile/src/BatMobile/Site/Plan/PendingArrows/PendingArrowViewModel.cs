using BatMobile.Site.Reserve.Position;
using SolbeRia.XForms.SDK.Utils;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Site.Plan.PendingArrows
{
    public class PendingArrowViewModel : ObservableObject
    {
        /// <summary>
        /// Gap kept between each marker and the arrow ends, in displayed units. It is applied at
        /// both ends.
        /// </summary>
        private readonly double _offset = 14;
        private bool _headVisible = true;
        private bool _isVisible = true;
        private IPositionnable2D _fromPositionable;
        private IPositionnable2D _toPositionable;
        private Size _referenceSize;
        private Point _fromPosition;
        private Point _toPosition;
        private float _planScale;

        public Point FromAbsolutePoint { get; private set; }
        public Point ToAbsolutePoint { get; private set; }

        public PendingReservesArrowsService.ArrowHeadPoints ArrowPoints { get; private set; }

        private Rectangle _bounds;

        public Rectangle Bounds
        {
            get => _bounds;
            set { _bounds = value; OnPropertyChanged(nameof(Bounds)); }
        }

        public bool HeadVisible
        {
            get => _headVisible;
            set { _headVisible = value; OnPropertyChanged(nameof(HeadVisible)); }
        }

        public bool IsVisible
        {
            get => _isVisible;
            set { _isVisible = value; OnPropertyChanged(nameof(IsVisible)); }
        }

        public PendingArrowViewModel(
            IPositionnable2D fromItem,
            IPositionnable2D toItem,
            Size referenceSize,
            float planScale)
        {
            _fromPositionable = fromItem;
            _toPositionable = toItem;
            _referenceSize = referenceSize;
            _planScale = planScale;
            // These stay in the items' own coordinates and are not scaled to the displayed plan.
            FromAbsolutePoint = new Point(fromItem.PositionX, fromItem.PositionY);
            ToAbsolutePoint = new Point(toItem.PositionX, toItem.PositionY);
        }

        /// <summary>
        /// Attention, normalement applicable dans le cas ou la size et le scale du plan sont récupérés avant l'instanciation du canvas
        /// Cas ou l'on souhaiterai dynamiser ou le plan est redimensionné, il faudra faire le maths pour la valeur relative des arrow points.
        /// </summary>
        private Point TransformRelativePosition(Point position)
        {
            // Scales a relative position to the displayed plan. For example, (0.5, 0.25) on an
            // 800x600 plan at scale 2 gives (200, 75).
            return new Point((position.X * _referenceSize.Width) / _planScale, (position.Y * _referenceSize.Height) / _planScale);
        }

        public async Task LoadVMAsync()
        {
            // Missing items, or an empty or NaN reference size, give no usable coordinates, so the
            // whole arrow is hidden instead.
            if (_fromPositionable != null && _toPositionable != null && !_referenceSize.IsZero && !double.IsNaN(_referenceSize.Width) && !double.IsNaN(_referenceSize.Height))
            {
                _fromPosition = TransformRelativePosition(await _fromPositionable.GetPositionAsync());
                _toPosition = TransformRelativePosition(await _toPositionable.GetPositionAsync());

                PendingReservesArrowsService.ArrowHeadPoints arrowHeadPoints = PendingReservesArrowsService.GetArrowHeadPositions(_fromPosition, _toPosition, _offset);

                // Si la distance entre les points (ajustée à l'offset) est inférieure à la taille de la flèche, on masque la tête pour éviter le chevauchement
                if (_fromPosition.Distance(_toPosition) < (_offset * 2) + PendingReservesArrowsService.DefaultArrowHeadHeight)
                {
                    // With an offset of 14 and a head height of 6, the head is hidden below a
                    // distance of 34. Below that, the shortened line leaves no room for it.
                    HeadVisible = false;
                }

                // Assigned even when the head is hidden, so the line points are still available.
                ArrowPoints = arrowHeadPoints;
            }
            else
            {
                IsVisible = false;
            }
        }
    }
}
