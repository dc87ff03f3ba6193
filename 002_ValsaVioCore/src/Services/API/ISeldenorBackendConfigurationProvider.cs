/*
 * Backend settings: environment, app name, and the language as both a string and an integer.
 */
using MvvmCross;

namespace ValsaVio.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public interface ISeldenorBackendConfigurationProvider
    {
        string Environment { get; }
        string Language { get; }
        string AppName { get; }
        int LanguageInt { get; }

    }
}
