/*
 * Item with a NeedEmphasis flag whose changes can be raised through INotifyPropertyChanged.
 */
using System.ComponentModel;

namespace BatMobile.SDK.Controls
{
    public interface IEmphasizableItem : INotifyPropertyChanged
    {
        bool NeedEmphasis { get; }
    }
}
