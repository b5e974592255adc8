/*
 * Base that raises PropertyChanged. A property setter calling OnPropertyChanged with no argument
 * passes its own name, so the setter of Title reports "Title".
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SolbeRia.XForms.SDK.Utils
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged.
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
