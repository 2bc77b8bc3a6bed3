/*
 * Gives view models a PropertyChanged event and a helper that raises it, naming the calling member
 * when no name is passed.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IxlaRia.UI.ViewModels
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        internal void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
