// Stand-in for SilentiumApps.Xamarin.Base (the maker's base library, not served): view-model base
// with stored properties that raise PropertyChanged, and commands found by name ({Binding [Name]}).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Windows.Input;
using SilentiumApps.Xamarin.Base.Attributes;
using Xamarin.Forms;

namespace SilentiumApps.Xamarin.Base.Base
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly Dictionary<string, ICommand> commands = new Dictionary<string, ICommand>();

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsLoading
        {
            get => GetValue<bool>();
            set => SetValue(value);
        }

        /// <summary>
        /// The command running this view model's [CommandViewModel] method of that name with the
        /// command parameter as its state; null when there is no such method.
        /// </summary>
        public ICommand this[string name]
        {
            get
            {
                if (!commands.TryGetValue(name, out var command))
                {
                    var method = FindCommandMethod(name);
                    command = method == null ? null : new Command(state => Invoke(method, state));
                    commands[name] = command;
                }
                return command;
            }
        }

        protected T GetValue<T>([CallerMemberName] string name = null)
        {
            return values.TryGetValue(name, out var value) ? (T)value : default(T);
        }

        protected void SetValue<T>(T value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(GetValue<T>(name), value))
                return;
            values[name] = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        MethodInfo FindCommandMethod(string name)
        {
            for (var type = GetType(); type != null; type = type.BaseType)
            {
                var method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetCustomAttribute<CommandViewModelAttribute>() != null);
                if (method != null)
                    return method;
            }
            return null;
        }

        void Invoke(MethodInfo method, object state)
        {
            try
            {
                method.Invoke(this, new[] { state });
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }
    }
}
