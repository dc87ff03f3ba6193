/*
 * Supplies fixed backend values (environment, language name, numeric language code and app name),
 * which the client ID handshake sends as query parameters.
 */
using MvvmCross;
using ValsaVio.Core.Adapters;

namespace ValsaVio.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public class SeldenorBackendConfigurationProvider : ISeldenorBackendConfigurationProvider
    {
        /// ~ .ctor
        
        public SeldenorBackendConfigurationProvider(ISettingsAdapter settingsAdapter)
        {
            _settingsAdapter = settingsAdapter;
        }

        private readonly ISettingsAdapter _settingsAdapter;
        /// - .ctor

        public string Environment => "Work";

        public string Language => "Ger";

        public string AppName => "Ressourcenplanung";

        /// <summary>
        /// The handshake query uses this numeric code, sent as the text "0", and does not use the
        /// Language name.
        /// </summary>
        public int LanguageInt => 0;
    }
}
