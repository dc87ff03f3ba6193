/*
 * One entry of the main menu, fixed to a Types value at construction, from which its icon string
 * and localized title are derived. The menu view model sets IsSelected; on Android every such
 * assignment also signals that Icon and Title changed, so bindings read them again.
 */
using System;
using MvvmCross;
using Newtonsoft.Json.Linq;
using ValsaVio.Core.Adapters;

namespace ValsaVio.Core.ViewModels.Main
{
    [Preserve(AllMembers = true)]
    public class MainMenuItemViewModel : ViewModelBase
    {
        /// <summary>
        /// MainMenuViewModel maps each value to the page it opens; the order of entries on screen
        /// is set there, not by this enum's order.
        /// </summary>
        public enum Types
        {
            Settings,
            Calendar,
            Absence,
            Inventory,
            Staff,
            ContructionSites,
            Groups
        }

        private readonly Types _type;
        private bool _isSelected;

        public Types Type => _type;

        /// <summary>
        /// A fixed string per type; a value outside the listed cases yields an empty string.
        /// </summary>
        public string Icon
        {
            get
            {
                switch (_type)
                {
                    case Types.Settings:
                        return "\xf013";

                    case Types.Calendar:
                        return "\xf073";

                    case Types.Absence:
                        return "\xf072";

                    case Types.Inventory:
                        return "\xf63c";

                    case Types.Staff:
                        return "\xf183";

                    case Types.ContructionSites:
                        return "\xf015";

                    case Types.Groups:
                        return "\xf0c0";

                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Looked up by resource key on each read, so the text follows the locale in effect when
        /// the binding reads it.
        /// </summary>
        public string Title
        {
            get
            {
                switch (_type)
                {
                    case Types.Settings:
                        return Resources["MainPageMenuSettings"];

                    case Types.Calendar:
                        return Resources["MainPageMenuCalendar"];

                    case Types.Absence:
                        return Resources["MainPageMenuAbsence"];

                    case Types.Inventory:
                        return Resources["MainPageMenuInventory"];

                    case Types.Staff:
                        return Resources["MainPageMenuStaff"];

                    case Types.ContructionSites:
                        return Resources["MainPageMenuContructionSites"];

                    case Types.Groups:
                        return Resources["MainPageMenuGroups"];

                    default:
                        return string.Empty;
                }
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                SetProperty(ref _isSelected, value);

                // On Android, Icon and Title notifications are raised on every assignment, whether
                // or not the selection actually changed.
                if (OSType == Models.Device.OSType.Android)
                {
                    RaisePropertiesChanged("Icon", "Title");

                }
            }
        }

        /// <summary>
        /// Uses the base constructor without dialogs, navigation or logging, since a menu entry
        /// only supplies display values.
        /// </summary>
        public MainMenuItemViewModel(ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter, Types type)
            : base(localeAdapter, deviceInfoAdapter)
        {
            _type = type;
        }
    }


}
