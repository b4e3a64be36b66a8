/*
 * Base class for models that raise PropertyChanged and track whether they hold unsaved changes. By
 * default each notification marks the object dirty and stamps DateModified; passing setDirty false
 * makes a change not count. IsDirty stays set until SetClean, which subclasses may override.
 */
using System;
using System.ComponentModel;

namespace WP7Utils
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName, bool setDirty = true)
        {
            if (setDirty)
            {
                SetDirty();
                DateModified = DateTime.Now;
            }
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public bool IsDirty { get; set; }
        public void SetDirty()
        {
            IsDirty = true;
        }
        public virtual void SetClean()
        {
            IsDirty = false;
        }

        public DateTime DateCreated { get; set; }
        public DateTime DateModified { get; set; }

        public ViewModelBase()
        {
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
        }
    }
}
