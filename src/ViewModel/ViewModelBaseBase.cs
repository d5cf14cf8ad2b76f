/*
 * Base for view models: raises PropertyChanged for instance properties and a shared static event
 * for static properties.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ZalveLia.ViewModel
{
	public class ViewModelBaseBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public static event EventHandler<PropertyChangedEventArgs> StaticPropertyChanged;
        /// <summary>
        /// Static listeners receive a null sender, since no instance is involved.
        /// </summary>
        protected static void NotifyStaticPropertyChanged([CallerMemberName]string propertyName = "")
        {           
            if (StaticPropertyChanged != null) StaticPropertyChanged(null, new PropertyChangedEventArgs(propertyName));
        }
    }
}
