// Stand-in for Xamarin.Essentials.Interfaces: the IPreferences overloads ValsaVio calls (plus the Guid
// pair its settings store needs), ISecureStorage and IConnectivity, which the app only constructs and
// registers.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials.Interfaces
{
    /// <summary>Key → value store; a missing key reads as the given default.</summary>
    public interface IPreferences
    {
        string Get(string key, string defaultValue);
        bool Get(string key, bool defaultValue);
        int Get(string key, int defaultValue);
        Guid Get(string key, Guid defaultValue);

        void Set(string key, string value);
        void Set(string key, bool value);
        void Set(string key, int value);
        void Set(string key, Guid value);
    }

    /// <summary>Key → value store for secrets; a missing key reads as null.</summary>
    public interface ISecureStorage
    {
        Task<string> GetAsync(string key);
        Task SetAsync(string key, string value);
    }

    public interface IConnectivity
    {
    }
}
