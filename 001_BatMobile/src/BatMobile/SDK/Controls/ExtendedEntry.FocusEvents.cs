/*
 * Adds focus tracking, an attached button command and an attached button image to ExtendedEntry.
 * IsRealleyFocused records the last known focus state. OnGotFocus and OnLostFocus raise their
 * events only when that state actually flips, so repeated calls to either one are ignored. The
 * other part of the class also sets the flag whenever IsFocused changes.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls
{
   public partial class ExtendedEntry : Entry
   {
      #region Protected Members

      /// <summary>
      /// Set by OnGotFocus, by OnLostFocus, and by the IsFocused change handler in the other part
      /// of the class; that handler does not raise events.
      /// </summary>
      protected bool IsRealleyFocused { get; private set; }

      #endregion

      #region Public Fields

      public static readonly BindableProperty ButtonCommandProperty =
           BindableProperty.CreateAttached("ButtonCommand", typeof(ICommand), typeof(ExtendedEntry), default(ICommand));
      public static readonly BindableProperty ButtonImageProperty =
           BindableProperty.CreateAttached("ButtonImage", typeof(string), typeof(ExtendedEntry), default(string));

      #endregion

      #region Public Members

      public ICommand ButtonCommand
      {
         get { return (ICommand)GetValue(ButtonCommandProperty); }
         set { SetValue(ButtonCommandProperty, value); }
      }

      public string ButtonImage
      {
         get { return (string)GetValue(ButtonImageProperty); }
         set { SetValue(ButtonImageProperty, value); }
      }

      #endregion

      #region Public Members

      public void SetFocus()
      {
         this.Focus();
      }

      /// <summary>
      /// Handlers are stored in lostFocus, which OnLostFocus invokes with null event args, so
      /// handlers must not read their args.
      /// </summary>
      public event EventHandler LostFocus
      {
         add { lostFocus += value; }
         remove { lostFocus -= value; }
      }

      public void OnLostFocus()
      {
         // If IsFocused has already changed to false, the flag is already cleared and this call
         // raises nothing.
         if (IsRealleyFocused)
         {
            IsRealleyFocused = false;
            lostFocus?.Invoke(this, null);
         }
      }

      public event EventHandler GotFocus
      {
         add { gotFocus += value; }
         remove { gotFocus -= value; }
      }

      public void OnGotFocus()
      {
         // If IsFocused has already changed to true, the flag is already set and this call raises
         // nothing.
         if (!IsRealleyFocused)
         {
            IsRealleyFocused = true;
            // The event args passed are null.
            gotFocus?.Invoke(this, null);
         }
      }

      #endregion

      #region Pivate Fields

      private EventHandler gotFocus;
      private EventHandler lostFocus;

      #endregion
   }
}
