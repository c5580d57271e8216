using System;
using System.Threading;
using ralnoVel.Core.Resources;

namespace ralnoVel.Core
{
    public class CoreTranslator : System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Looks up the key in the current thread's culture; an unknown key returns null.
		/// </summary>
		public virtual string this[string text] => CoreStrings.ResourceManager.GetString(text, Thread.CurrentThread.CurrentCulture);

		public static CoreTranslator Instance { get; } = new CoreTranslator();

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void Invalidate()
        {
            // A disposed listener's ObjectDisposedException is ignored so a language change never
            // throws here, and the listeners after it are still told.
            foreach (System.ComponentModel.PropertyChangedEventHandler handler in this.PropertyChanged?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                try
                {
                    //Raise our PropertyChanged event with a null property name, which means all properties changed
                    handler(this, new System.ComponentModel.PropertyChangedEventArgs(null));
                }
                catch (ObjectDisposedException) { }
            }
        }
	}
}
