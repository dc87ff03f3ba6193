/*
 * Offers a picker of calendar modes and hands the chosen one back to whoever navigated here. The
 * constructor builds two child view models, Day and MultiDay, through the view model loader, which
 * passes each mode into the child's Prepare. Prepare assigns Mode, and the Mode setter fills in
 * the icon glyph and localized title. Selecting a child closes this view model with that child's
 * mode wrapped as the navigation result.
 */
using System.Collections.Generic;
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Commands;
using Microsoft.Extensions.Logging;
using MvvmCross.ViewModels;
using MvvmCross.Navigation;
using ValsaVio.Core.Adapters;

namespace ValsaVio.Core.ViewModels.Calendar
{
    [Preserve(AllMembers = true)]
    public class CalendarModeSelectorViewModel : ViewModelResultBase<Models.Base.ValueWrapper<SupportedCalendarMode>>
    {
        private ICommand _selectModeCommand;

        public IReadOnlyList<SupportedModeViewModel> SupportedModes { get; }

        /// <summary>
        /// Created on first read and reused afterwards, so every binding sees the same command
        /// instance.
        /// </summary>
        public ICommand SelectModeCommand => _selectModeCommand
            ?? (_selectModeCommand = new MvxCommand<SupportedModeViewModel>(Select));

        public CalendarModeSelectorViewModel(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            IMvxViewModelLoader viewModelLoader,
            ILoggerFactory loggerFactory)
            : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
            // The array order sets the display order: Day first, then MultiDay.
            SupportedModes = new[]
            {
                (SupportedModeViewModel)viewModelLoader.LoadViewModel(
                    new MvxViewModelRequest<SupportedModeViewModel>(), SupportedCalendarMode.Day, null, null),
                (SupportedModeViewModel)viewModelLoader.LoadViewModel(
                    new MvxViewModelRequest<SupportedModeViewModel>(), SupportedCalendarMode.MultiDay, null, null)
            };
        }

        public void Select(SupportedModeViewModel item)
        {
            // The close is started without being awaited, so Select returns before navigation
            // finishes.
            CloseAsync(new Models.Base.ValueWrapper<SupportedCalendarMode>(item.Mode));
        }

        [Preserve(AllMembers = true)]
        public class SupportedModeViewModel : ViewModelBase<SupportedCalendarMode>
        {
            private string _icon;
            private string _title;
            private SupportedCalendarMode _mode;

            public string Icon
            {
                get => _icon;
                set => SetProperty(ref _icon, value);
            }

            public string Title
            {
                get => _title;
                set => SetProperty(ref _title, value);
            }

            public SupportedCalendarMode Mode
            {
                get => _mode;
                set
                {
                    // Icon and Title are set after every assignment, whatever SetProperty returns;
                    // a mode outside the two cases leaves both as they were.
                    SetProperty(ref _mode, value);

                    switch (value)
                    {
                        case SupportedCalendarMode.Day:
                            Icon = "\uF783";
                            Title = Resources["CalendarModeSelectorPageModeDay"];
                            break;
                        case SupportedCalendarMode.MultiDay:
                            Icon = "\uF784";
                            Title = Resources["CalendarModeSelectorPageModeMultiDay"];
                            break;
                    }
                }
            }

            public SupportedModeViewModel(
                ILocaleAdapter localeAdapter,
                IDeviceInfoAdapter deviceInfoAdapter)
                : base(localeAdapter, deviceInfoAdapter)
            { }

            /// <summary>
            /// Runs during loading with the mode given to LoadViewModel, so a loaded child already
            /// has its icon and title when the selector shows it.
            /// </summary>
            public override void Prepare(SupportedCalendarMode parameter)
            {
                Mode = parameter;
            }
        }
    }
}
