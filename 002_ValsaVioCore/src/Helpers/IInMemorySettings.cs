using MvvmCross;
using Xamarin.Essentials.Interfaces;

namespace ValsaVio.Core.Helpers
{
    /// <summary>
    /// Session-only settings store, used instead of the permanent preferences when the login is
    /// not to be saved. It is an IPreferences, so SettingsAdapter reads both the same way.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface IInMemorySettings : IPreferences
    {
    }
}
