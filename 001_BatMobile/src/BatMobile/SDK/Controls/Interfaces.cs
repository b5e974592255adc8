/*
 * Shared enums and event contracts for controls. They cover swipe directions, popup action kinds
 * and notification kinds, plus interfaces that pair a swipe or tap event with a method taking the
 * same event args.
 */
using System;
using Xamarin.Forms;
using SolbeRia.XForms.SDK.Controls.Interactive;
using SolbeRia.XForms;

namespace BatMobile.SDK.Controls
{
    /// <summary>
    /// Each value is a distinct power of two, so directions can be combined with bitwise OR; for
    /// example, Right|Up is 5.
    /// </summary>
    public enum SwipeDirection
    {
        Right = 1,
        Left = 2,
        Up = 4,
        Down = 8
    }

    public enum TemplatedPopupActionType
    {
        Close,
        Loading,
        None
    }

    public enum NotificationMode
    {
        Success,
        Failure,
        Warning,
        Info
    }

    public interface ISwipable
    {
        event EventHandler<SwipeEventArgs> SwipeChanged;
        void OnSwipeChanged(SwipeEventArgs e);
    }

    public interface ITappable
    {
        event EventHandler<PointEventArgs> Tapped;
        void OnTapped(PointEventArgs e);
    }
}
