/*
 * Wraps one MeasureUnit for data binding, exposing its label and symbol and a selection flag that
 * raises change notifications. Conversions are delegated to MeasureUnitExtension, so the rounding
 * rules there apply to GetValue.
 */
using SolbeRia.XForms.SDK.Utils;
using System;

namespace BatMobile.Site.Plan.Mesure
{
    public class MeasureUnitViewModel : ObservableObject
    {
        #region Attributes

        private bool _isSelected;

        #endregion

        #region Events

        /// <summary>
        /// Raised only when IsSelected changes to true, with null event arguments; deselection does
        /// not raise it.
        /// </summary>
        public event EventHandler OnIsSelected;
        #endregion

        #region Properties

        public MeasureUnit MeasureUnit { get; private set; }

        public string Label => MeasureUnitExtension.GetLabel(MeasureUnit);

        public string Symbole => MeasureUnitExtension.GetSymbol(MeasureUnit);

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Assigning the current value does nothing. A change from true to false still
                // raises PropertyChanged for IsSelected.
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                    if (_isSelected)
                    {
                        OnIsSelected?.Invoke(this, null);
                    }
                }
            }
        }
        #endregion

        #region CTOR

        public MeasureUnitViewModel(MeasureUnit unit)
        {
            MeasureUnit = unit;
        }

        #endregion

        #region Methods
        /// <summary>
        /// Converts metres to this unit with rounding; for Centimeter, 0.4567 m gives 45.7.
        /// </summary>
        public double GetValue(double meterValue)
            => MeasureUnit.GetValueFromMeter(meterValue);

        public double GetMeterValue(double value)
            => MeasureUnit.GetMetersValue(value);

        /// <summary>
        /// Gives 6 for Foot and 2 for Meter, and NaN for any other unit.
        /// </summary>
        public double GetDefaultScaleValue() => MeasureUnit.GetDefaultScaleValue();
        #endregion
    }
}
