/*
 * Holds a name fixed at construction and exposes it read-only for binding, with
 * change-notification plumbing that subclasses can call through the protected virtual method.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GenericConnector.SelectTarget.ViewModel
{
    public class TargetSelectItem : INotifyPropertyChanged
    {
        private string name;

        public event PropertyChangedEventHandler PropertyChanged;

        public TargetSelectItem(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get => name;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invoke.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
