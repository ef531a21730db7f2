// Stand-in for SilentiumApps.Xamarin.Base (the maker's base library, not served): marks a view-model
// method `void Name(object state)` that BaseViewModel["Name"] exposes as a command.
using System;

namespace SilentiumApps.Xamarin.Base.Attributes
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandViewModelAttribute : Attribute
    {
    }
}
