using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SolbeRia.Annotations
{
    /// <summary>
    /// Base of the annotation view models: raises <see cref="PropertyChanged"/> for bindings.
    /// </summary>
    public class NotificationObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises <see cref="PropertyChanged"/>; public so that the sub view models can refresh the
        /// properties of the main one.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
