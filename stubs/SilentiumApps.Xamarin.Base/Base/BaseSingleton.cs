// Stand-in for SilentiumApps.Xamarin.Base (the maker's base library, not served): one shared
// instance per type, made on first use through the type's constructor, public or not.
using System;

namespace SilentiumApps.Xamarin.Base.Base
{
    public abstract class BaseSingleton<T> where T : class
    {
        static readonly object sync = new object();
        static T instance;

        public static T Instance
        {
            get
            {
                lock (sync)
                {
                    return instance ?? (instance = (T)Activator.CreateInstance(typeof(T), true));
                }
            }
        }
    }
}
