/*
 * Looks up UI strings by key from the embedded AppStrings resources, in the culture the locale
 * adapter reports when the object is built.
 */
using System.Globalization;
using System.Reflection;
using System.Resources;
using MvvmCross;
using ValsaVio.Core.Adapters;

namespace ValsaVio.Core.Localization
{
    [Preserve(AllMembers = true)]
    public sealed class LocalizedResources
    {
        private const string ResourceId = "ValsaVio.Core.Localization.AppStrings";
        private readonly ResourceManager _resourceManager;
        private readonly CultureInfo _cultureInfo;

        public LocalizedResources(ILocaleAdapter localeAdapter)
        {
            _resourceManager = new ResourceManager(ResourceId, typeof(LocalizedResources).GetTypeInfo().Assembly);
            // The culture is captured once, so a later culture change needs a new instance.
            _cultureInfo = localeAdapter.CurrentCultureInfo;
        }

        public string this[string key]
        {
            get
            {
                var value = _resourceManager.GetString(key, _cultureInfo);

                // A missing key yields the key itself, so the UI shows the key instead of null.
                if (value == null)
                {
                    value = key;
                }

                return value;
            }
        }
    }
}
