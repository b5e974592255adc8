#pragma warning disable RECS0165 // Asynchronous methods should return a Task instead of void
using BatMobile.SDK.Controls;
using SolbeRia.XForms.PdfViewer.Layers;
using SolbeRia.XForms.SDK.Controls;
using SolbeRia.XForms.SDK.Controls.Buttons;
using SolbeRia.XForms.SDK.Utils;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Site.Plan.Mesure
{
    public partial class MeasureLayer : SolbeRia.XForms.PdfViewer.Layers.CanvasPdfContentLayer
    {
        /// <summary>
        /// The lookups depend on the markup having been loaded into this layer first, so
        /// LoadFromXaml has to stay ahead of them. Each string passed to FindByName has to match
        /// the element's x:Name in the markup exactly.
        /// </summary>
        private void __InitComponentRuntime()
        {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(MeasureLayer));
            // The layer names itself "this" in its markup, and the @ prefix lets the C# keyword
            // serve as a field name. The lookup uses the base type, so the field exposes only
            // CanvasPdfContentLayer members.
            this.@this = Xamarin.Forms.NameScopeExtensions.FindByName<SolbeRia.XForms.PdfViewer.Layers.CanvasPdfContentLayer>(this, "this");
            // Each type argument has to be compatible with the element declared under that name,
            // because FindByName casts what it finds to that type; here canvasView is the custom
            // canvas type while scaleCanvasView is a plain SKCanvasView.
            this.canvasView = Xamarin.Forms.NameScopeExtensions.FindByName<BatMobile.SDK.Controls.CustomSKCanvasView>(this, "canvasView");
            this.scaleCanvasView = Xamarin.Forms.NameScopeExtensions.FindByName<SkiaSharp.Views.Forms.SKCanvasView>(this, "scaleCanvasView");
            this.editScaleBtn = Xamarin.Forms.NameScopeExtensions.FindByName<SolbeRia.XForms.SDK.Controls.Buttons.RoundedButton>(this, "editScaleBtn");
        }
        
        /// <summary>
        /// Returns the command paired with true when a view model is given. With null it returns
        /// default, which is (null, false), so a caller can tell "no view model" apart from "view
        /// model whose command is null", which comes back as (null, true).
        /// </summary>
        private static System.ValueTuple<SolbeRia.XForms.SDK.Utils.MutexAsyncCommand, bool> GetShowHelpPopupCommand(MeasureViewModel xamlg__a)
        {
            var xamlg__bview = xamlg__a;
            if ((xamlg__a != null))
            {
                return new System.ValueTuple<SolbeRia.XForms.SDK.Utils.MutexAsyncCommand, bool>(xamlg__bview.ShowHelpPopupCommand, true);
            }
            return default;
        }
        
        /// <summary>
        /// Writes the command into the view model only when one is given; with a null view model
        /// the call does nothing instead of raising a NullReferenceException.
        /// </summary>
        private static void SetShowHelpPopupCommand(MeasureViewModel xamlg__a, SolbeRia.XForms.SDK.Utils.MutexAsyncCommand xamlg__b)
        {
            var xamlg__bview = xamlg__a;
            if ((xamlg__a != null))
            {
                xamlg__bview.ShowHelpPopupCommand = xamlg__b;
                return;
            }
        }
        
        /// <summary>
        /// Returns the view model unchanged, typed as object; a null argument comes back as null.
        /// </summary>
        private static object GetMeasureInfoSource(MeasureViewModel xamlg__a)
        {
            return xamlg__a;
        }
        
        /// <summary>
        /// A null view model gives (null, false); otherwise the MeasureInfo text is returned as it
        /// stands, even when that text is null, together with true.
        /// </summary>
        private static System.ValueTuple<string, bool> GetMeasureInfo(MeasureViewModel xamlg__a)
        {
            var xamlg__bview = xamlg__a;
            if ((xamlg__a != null))
            {
                return new System.ValueTuple<string, bool>(xamlg__bview.MeasureInfo, true);
            }
            return default;
        }
        
        private static object GetSwitchUnitSelectorCommandSource(MeasureViewModel xamlg__a)
        {
            return xamlg__a;
        }
        
        /// <summary>
        /// Same shape as the other command getters: (command, true) for a view model, (null, false)
        /// for null.
        /// </summary>
        private static System.ValueTuple<Xamarin.Forms.Command, bool> GetSwitchUnitSelectorCommand(MeasureViewModel xamlg__a)
        {
            var xamlg__bview = xamlg__a;
            if ((xamlg__a != null))
            {
                return new System.ValueTuple<Xamarin.Forms.Command, bool>(xamlg__bview.SwitchUnitSelectorCommand, true);
            }
            return default;
        }
        
        private static void SetSwitchUnitSelectorCommand(MeasureViewModel xamlg__a, Xamarin.Forms.Command xamlg__b)
        {
            var xamlg__bview = xamlg__a;
            if ((xamlg__a != null))
            {
                xamlg__bview.SwitchUnitSelectorCommand = xamlg__b;
                return;
            }
        }
        
        private static object GetIsInEditScaleModeSource(MeasureViewModel xamlg__a)
        {
            return xamlg__a;
        }
        
        /// <summary>
        /// For a bool property the flag carries the meaning: a null view model gives (false,
        /// false), while a view model that is not in edit-scale mode gives (false, true). Both
        /// carry false as the value; only the second marks it as a real reading.
        /// </summary>
        private static System.ValueTuple<bool, bool> GetIsInEditScaleMode(MeasureViewModel xamlg__a)
        {
            var xamlg__bview = xamlg__a;
            if ((xamlg__a != null))
            {
                return new System.ValueTuple<bool, bool>(xamlg__bview.IsInEditScaleMode, true);
            }
            return default;
        }
        
        /// <summary>
        /// Assigning here goes straight through the view model's IsInEditScaleMode setter, so any
        /// work that setter does on change happens during this call.
        /// </summary>
        private static void SetIsInEditScaleMode(MeasureViewModel xamlg__a, bool xamlg__b)
        {
            var xamlg__bview = xamlg__a;
            if ((xamlg__a != null))
            {
                xamlg__bview.IsInEditScaleMode = xamlg__b;
                return;
            }
        }
        
        private static object GetHasNoServerScaleSource(MeasureViewModel xamlg__a)
        {
            return xamlg__a;
        }
        
        /// <summary>
        /// Reads HasNoServerScale; a null view model yields (false, false), which looks the same as
        /// "no server scale is false" unless the flag is checked.
        /// </summary>
        private static System.ValueTuple<bool, bool> GetHasNoServerScale(MeasureViewModel xamlg__a)
        {
            var xamlg__bview = xamlg__a;
            if ((xamlg__a != null))
            {
                return new System.ValueTuple<bool, bool>(xamlg__bview.HasNoServerScale, true);
            }
            return default;
        }
        
        private static object GetHasNoServerScaleSource2(MeasureViewModel xamlg__a)
        {
            return xamlg__a;
        }
        
        /// <summary>
        /// Reads the same HasNoServerScale property as GetHasNoServerScale, so for a given view
        /// model state both return equal tuples.
        /// </summary>
        private static System.ValueTuple<bool, bool> GetHasNoServerScale2(MeasureViewModel xamlg__a)
        {
            var xamlg__bview = xamlg__a;
            if ((xamlg__a != null))
            {
                return new System.ValueTuple<bool, bool>(xamlg__bview.HasNoServerScale, true);
            }
            return default;
        }
        
        private static object GetShowUnitSelectorSource(MeasureViewModel xamlg__a)
        {
            return xamlg__a;
        }
        
        private static System.ValueTuple<bool, bool> GetShowUnitSelector(MeasureViewModel xamlg__a)
        {
            var xamlg__bview = xamlg__a;
            if ((xamlg__a != null))
            {
                return new System.ValueTuple<bool, bool>(xamlg__bview.ShowUnitSelector, true);
            }
            return default;
        }
        
        /// <summary>
        /// Writes ShowUnitSelector only when a view model is given; the bool value itself needs no
        /// check.
        /// </summary>
        private static void SetShowUnitSelector(MeasureViewModel xamlg__a, bool xamlg__b)
        {
            var xamlg__bview = xamlg__a;
            if ((xamlg__a != null))
            {
                xamlg__bview.ShowUnitSelector = xamlg__b;
                return;
            }
        }
        
        private static object GetCanEditScaleSource(MeasureViewModel xamlg__a)
        {
            return xamlg__a;
        }
        
        /// <summary>
        /// Returns (CanEditScale, true) for a view model, and (false, false) for null.
        /// </summary>
        private static System.ValueTuple<bool, bool> GetCanEditScale(MeasureViewModel xamlg__a)
        {
            var xamlg__bview = xamlg__a;
            if ((xamlg__a != null))
            {
                return new System.ValueTuple<bool, bool>(xamlg__bview.CanEditScale, true);
            }
            return default;
        }
        
        private static object GetEditScaleCommandSource(MeasureViewModel xamlg__a)
        {
            return xamlg__a;
        }
        
        /// <summary>
        /// EditScaleCommand is typed as Xamarin.Forms.Command, and the tuple's first type has to
        /// match the property's declared type.
        /// </summary>
        private static System.ValueTuple<Xamarin.Forms.Command, bool> GetEditScaleCommand(MeasureViewModel xamlg__a)
        {
            var xamlg__bview = xamlg__a;
            if ((xamlg__a != null))
            {
                return new System.ValueTuple<Xamarin.Forms.Command, bool>(xamlg__bview.EditScaleCommand, true);
            }
            return default;
        }
        
        private static void SetEditScaleCommand(MeasureViewModel xamlg__a, Xamarin.Forms.Command xamlg__b)
        {
            var xamlg__bview = xamlg__a;
            if ((xamlg__a != null))
            {
                xamlg__bview.EditScaleCommand = xamlg__b;
                return;
            }
        }
        
        private static object GetMeasureUnitsSource(MeasureViewModel xamlg__a)
        {
            return xamlg__a;
        }
        
        /// <summary>
        /// The tuple carries whatever reference the MeasureUnits getter returns; nothing here
        /// copies the collection, so changes made through that reference reach the same collection
        /// the view model holds.
        /// </summary>
        private static System.ValueTuple<System.Collections.ObjectModel.ObservableCollection<MeasureUnitViewModel>, bool> GetMeasureUnits(MeasureViewModel xamlg__a)
        {
            var xamlg__bview = xamlg__a;
            if ((xamlg__a != null))
            {
                return new System.ValueTuple<System.Collections.ObjectModel.ObservableCollection<MeasureUnitViewModel>, bool>(xamlg__bview.MeasureUnits, true);
            }
            return default;
        }
        
        /// <summary>
        /// Replaces the whole collection reference instead of editing its items. Only the view
        /// model is null-checked, so a null collection is passed through and stored as is.
        /// </summary>
        private static void SetMeasureUnits(MeasureViewModel xamlg__a, System.Collections.ObjectModel.ObservableCollection<MeasureUnitViewModel> xamlg__b)
        {
            var xamlg__bview = xamlg__a;
            if ((xamlg__a != null))
            {
                xamlg__bview.MeasureUnits = xamlg__b;
                return;
            }
        }
        
        private static object GetClearCommandSource(MeasureViewModel xamlg__a)
        {
            return xamlg__a;
        }
        
        private static System.ValueTuple<Xamarin.Forms.Command, bool> GetClearCommand(MeasureViewModel xamlg__a)
        {
            var xamlg__bview = xamlg__a;
            if ((xamlg__a != null))
            {
                return new System.ValueTuple<Xamarin.Forms.Command, bool>(xamlg__bview.ClearCommand, true);
            }
            return default;
        }
        
        /// <summary>
        /// Sets ClearCommand under the same rule as the other setters: skipped when the view model
        /// is null.
        /// </summary>
        private static void SetClearCommand(MeasureViewModel xamlg__a, Xamarin.Forms.Command xamlg__b)
        {
            var xamlg__bview = xamlg__a;
            if ((xamlg__a != null))
            {
                xamlg__bview.ClearCommand = xamlg__b;
                return;
            }
        }
        
        private static object GetIsInEditScaleModeSource2(MeasureViewModel xamlg__a)
        {
            return xamlg__a;
        }
        
        /// <summary>
        /// Second accessor on IsInEditScaleMode, with the same body as the first; reading through
        /// either gives the same tuple for the same view model state.
        /// </summary>
        private static System.ValueTuple<bool, bool> GetIsInEditScaleMode2(MeasureViewModel xamlg__a)
        {
            var xamlg__bview = xamlg__a;
            if ((xamlg__a != null))
            {
                return new System.ValueTuple<bool, bool>(xamlg__bview.IsInEditScaleMode, true);
            }
            return default;
        }
        
        /// <summary>
        /// Writes through this setter and through SetIsInEditScaleMode land on the same property,
        /// so the last call wins.
        /// </summary>
        private static void SetIsInEditScaleMode2(MeasureViewModel xamlg__a, bool xamlg__b)
        {
            var xamlg__bview = xamlg__a;
            if ((xamlg__a != null))
            {
                xamlg__bview.IsInEditScaleMode = xamlg__b;
                return;
            }
        }
        
        private static object GetValidateScaleCommandSource(MeasureViewModel xamlg__a)
        {
            return xamlg__a;
        }
        
        /// <summary>
        /// ValidateScaleCommand is a MutexAsyncCommand rather than a Xamarin.Forms.Command, so the
        /// tuple type differs from the plain command getters while the null rule stays the same.
        /// </summary>
        private static System.ValueTuple<SolbeRia.XForms.SDK.Utils.MutexAsyncCommand, bool> GetValidateScaleCommand(MeasureViewModel xamlg__a)
        {
            var xamlg__bview = xamlg__a;
            if ((xamlg__a != null))
            {
                return new System.ValueTuple<SolbeRia.XForms.SDK.Utils.MutexAsyncCommand, bool>(xamlg__bview.ValidateScaleCommand, true);
            }
            return default;
        }
        
        private static void SetValidateScaleCommand(MeasureViewModel xamlg__a, SolbeRia.XForms.SDK.Utils.MutexAsyncCommand xamlg__b)
        {
            var xamlg__bview = xamlg__a;
            if ((xamlg__a != null))
            {
                xamlg__bview.ValidateScaleCommand = xamlg__b;
                return;
            }
        }
        
        private static object GetIsInEditScaleModeSource3(MeasureViewModel xamlg__a)
        {
            return xamlg__a;
        }
        
        /// <summary>
        /// Third accessor on IsInEditScaleMode; for a view model in edit-scale mode it returns
        /// (true, true), and for null it returns (false, false), just like the other two.
        /// </summary>
        private static System.ValueTuple<bool, bool> GetIsInEditScaleMode3(MeasureViewModel xamlg__a)
        {
            var xamlg__bview = xamlg__a;
            if ((xamlg__a != null))
            {
                return new System.ValueTuple<bool, bool>(xamlg__bview.IsInEditScaleMode, true);
            }
            return default;
        }
        
        /// <summary>
        /// Like the other two IsInEditScaleMode setters, this one writes only when a view model is
        /// given.
        /// </summary>
        private static void SetIsInEditScaleMode3(MeasureViewModel xamlg__a, bool xamlg__b)
        {
            var xamlg__bview = xamlg__a;
            if ((xamlg__a != null))
            {
                xamlg__bview.IsInEditScaleMode = xamlg__b;
                return;
            }
        }
        
        private static object GetUndoActionCommandSource(MeasureViewModel xamlg__a)
        {
            return xamlg__a;
        }
        
        /// <summary>
        /// Returns (UndoActionCommand, true) for a view model, and (null, false) for null.
        /// </summary>
        private static System.ValueTuple<Xamarin.Forms.Command, bool> GetUndoActionCommand(MeasureViewModel xamlg__a)
        {
            var xamlg__bview = xamlg__a;
            if ((xamlg__a != null))
            {
                return new System.ValueTuple<Xamarin.Forms.Command, bool>(xamlg__bview.UndoActionCommand, true);
            }
            return default;
        }
        
        private static void SetUndoActionCommand(MeasureViewModel xamlg__a, Xamarin.Forms.Command xamlg__b)
        {
            var xamlg__bview = xamlg__a;
            if ((xamlg__a != null))
            {
                xamlg__bview.UndoActionCommand = xamlg__b;
                return;
            }
        }
        
        private static object GetCloseCommandSource(MeasureViewModel xamlg__a)
        {
            return xamlg__a;
        }
        
        /// <summary>
        /// CloseCommand uses the MutexAsyncCommand type, like ShowHelpPopupCommand and
        /// ValidateScaleCommand.
        /// </summary>
        private static System.ValueTuple<SolbeRia.XForms.SDK.Utils.MutexAsyncCommand, bool> GetCloseCommand(MeasureViewModel xamlg__a)
        {
            var xamlg__bview = xamlg__a;
            if ((xamlg__a != null))
            {
                return new System.ValueTuple<SolbeRia.XForms.SDK.Utils.MutexAsyncCommand, bool>(xamlg__bview.CloseCommand, true);
            }
            return default;
        }
        
        private static void SetCloseCommand(MeasureViewModel xamlg__a, SolbeRia.XForms.SDK.Utils.MutexAsyncCommand xamlg__b)
        {
            var xamlg__bview = xamlg__a;
            if ((xamlg__a != null))
            {
                xamlg__bview.CloseCommand = xamlg__b;
                return;
            }
        }
        
        /// <summary>
        /// The same pass-through as the other Source methods; the parameter type still limits
        /// callers to passing a MeasureViewModel or null.
        /// </summary>
        private static object GetViewModelSource(MeasureViewModel xamlg__a)
        {
            return xamlg__a;
        }

        
        /// <summary>
        /// Holds an object array and a reference back to a MeasureLayer, with no behavior of its
        /// own; being private it can only be created inside MeasureLayer, and being sealed it
        /// cannot be subclassed.
        /// </summary>
        private sealed class ParentValuesScope
        {
            internal object[] parentValues;
            
            internal MeasureLayer root;
        }
    }
}
