/*
 * Lists construction-site entries for a chosen day as a flat list of group headers and items, with
 * a text filter and navigation to notes, status and details. Loads come from the
 * construction-sites service. PostInitialize loads the starting day, a change to a different day
 * starts an unawaited load, and refresh reloads the current day. A successful load for the
 * still-chosen day stores the full list, attaches this view model's note and status commands to
 * each detail item, then runs the filter again. Filtering never changes the stored list; it builds
 * ConstructionSitesData from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.ViewModels;
using ValsaVio.Core.Helpers;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using ValsaVio.Core.Models.API;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Services.Appointments;
using ValsaVio.Core.ViewModels.Calendar.Items;

namespace ValsaVio.Core.ViewModels.Calendar
{
    [Preserve(AllMembers = true)]
    public class ConstructionSitesViewModel : ViewModelBase
    {
        private readonly IConstructionSitesService _constructionSitesService;

        /// <summary>
        /// Unfiltered result of the last successful load for the current day. It is null until one
        /// arrives, and while it is null the filter also yields null.
        /// </summary>
        private IList<IMvxViewModel> _allConstructionSitesData;
        private IList<IMvxViewModel> _constructionSitesData;
        private ICommand _refreshCommand;
        private ICommand _showNoteCommand;
        private ICommand _showStatusCommand;
        private ICommand _openDetailsCommand;
        private DateTime _calendarDate;
        private string _filterText;
        private SupportedCalendarMode _calendarMode;
        private IMvxCommand _performFilterCommand;

        public IList<IMvxViewModel> ConstructionSitesData
        {
            get => _constructionSitesData;
            set => SetProperty(ref _constructionSitesData, value);
        }

        public ICommand RefreshCommand => _refreshCommand ??
            (_refreshCommand = new MvxAsyncCommand(() => AddWeeksAsync(CalendarDate.Date, true)));

        public ICommand ShowNoteCommand => _showNoteCommand ?? (_showNoteCommand 
            = new ExtendedMvxAsyncCommand<AppointmentsResponseModel.AppointmentModel>(arg => NavigateAsync<NoteViewModel, AppointmentsResponseModel.AppointmentModel>(arg)));

        public ICommand ShowStatusCommand => _showStatusCommand ?? (_showStatusCommand
            = new ExtendedMvxAsyncCommand<AppointmentsResponseModel.AppointmentModel>(arg => NavigateAsync<StatusViewModel, AppointmentsResponseModel.AppointmentModel>(arg)));

        public ICommand OpenDetailsCommand => _openDetailsCommand ?? (_openDetailsCommand = new ExtendedMvxAsyncCommand<ConstructionSiteItemViewModel>(OpenDetailsAsync));

        public DateTime CalendarDate
        {
            get => _calendarDate;
            set
            {
                // Same-day changes are ignored; a new value is stored with its time, while the
                // load uses only its date.
                if (_calendarDate.Date == value.Date)
                {
                    return;
                }

                SetProperty(ref _calendarDate, value);
                AddWeeksAsync(value.Date, false).DiscardTask();
            }
        }

        public string FilterText
        {
            get => _filterText;
            set
            {
                // The filter runs on every assignment, even when the text is unchanged.
                SetProperty(ref _filterText, value);
                PerformFilter();
            }
        }

        public SupportedCalendarMode CalendarMode
        {
            get => _calendarMode;
            set => SetProperty(ref _calendarMode, value);
        }

        public IMvxCommand PerformFilterCommand => _performFilterCommand ?? (_performFilterCommand = new ExtendedMvxCommand(PerformFilter));

        public ConstructionSitesViewModel(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            IConstructionSitesService constructionSitesService,
            ILoggerFactory loggerFactory)
            : base(localeAdapter, deviceInfoAdapter, dialogs, navigationService, loggerFactory)
        {
            _constructionSitesService = constructionSitesService;
            _calendarDate = this.GetDefaultDate();
        }

        public override Task PostInitialize()
        {
            return AddWeeksAsync(_calendarDate, false);
        }

        private async Task AddWeeksAsync(DateTime date, bool refresh)
        {
            IsBusy = true;

            try
            {
                var response = await _constructionSitesService.GetCacheAsync(date, refresh);
                // A load for a day that is no longer chosen is dropped; the newer load sets the list.
                if (date.Date != CalendarDate.Date) return;
                if (response.IsOk)
                {
                    var data = response.Data.ToList();

                    Log.LogDebug("Received {0} new staff appointment(s)", data.Count);

                    // Commands are wired before the list is published, so detail items already
                    // have their handlers when shown.
                    SetChildrenCommands(data.OfType<DetailsItemViewModel>());

                    // Stored before filtering because PerformFilter reads this field rather than
                    // the local list.
                    _allConstructionSitesData = data;

                    PerformFilter();
                }
                else if (response.HasError)
                {
                    ShowError(string.Format(Resources["ConstructionSitesPageErrorGettingList"], response.Error));
                }
            }
            finally
            {
                if (date.Date == CalendarDate.Date) IsBusy = false;
            }
        }

        private void PerformFilter()
        {
            var data = _allConstructionSitesData;
            if (data == null)
            {
                ConstructionSitesData = null;
                return;
            }

            var filterText = FilterText;
            if (string.IsNullOrEmpty(filterText))
            {
                // An empty or null filter shows the loaded list itself, unfiltered, including
                // entries outside any group.
                ConstructionSitesData = data;
                return;
            }

            var filteredDataCollection = new List<IMvxViewModel>();

            var i = 0;
            // The list is read as runs: a group header followed by the items whose note flag
            // matches the header's IsNote; entries before any header are skipped. Example: [note
            // header, A, B, site header, C] with a filter matching A and C gives [note header, A,
            // site header, C].
            while (i < data.Count)
            {
                if (data[i] is ConstructionSiteGroupViewModel constructionSiteGroupViewModel)
                {
                    var filteredData = new List<ConstructionSiteItemViewModel>();

                    i++; // we can skip first item that is always group header

                    // A run ends at the first entry that is not an item or whose note flag differs
                    // from the header's, and the outer loop then looks at that entry.
                    while (i < data.Count && data[i] is ConstructionSiteItemViewModel itemViewModel
                                          && itemViewModel.Model.IsNoteModel() == constructionSiteGroupViewModel.IsNote)
                    {
                        if (itemViewModel.Apply(filterText))
                        {
                            filteredData.Add(itemViewModel);
                        }

                        i++;
                    }

                    // group header must be first
                    if (filteredData.Any())
                    {
                        // A header whose items all fail the filter is left out, so no empty group
                        // appears.
                        filteredDataCollection.Add(constructionSiteGroupViewModel);
                        filteredDataCollection.AddRange(filteredData); 
                    }
                }
                else
                {
                    i++;
                }
            }

            ConstructionSitesData = filteredDataCollection;
        }

        private void SetChildrenCommands(IEnumerable<DetailsItemViewModel> viewModels)
        {
            if (viewModels == null)
            {
                return;
            }

            foreach (var viewModel in viewModels)
            {
                // Every item gets the same lazily created command instances, so navigation runs
                // through this view model.
                viewModel.ShowNoteCommand = ShowNoteCommand;
                viewModel.ShowStatusCommand = ShowStatusCommand;
            }
        }

        private Task OpenDetailsAsync(IMvxViewModel arg)
        {
            // An argument that is not a site item completes at once without navigating.
            if (arg is ConstructionSiteItemViewModel viewModel)
            {
                return NavigateAsync<Details.ConstructionSiteDetailsViewModel, AppointmentsResponseModel.AppointmentModel>(viewModel.Model);
            }
            else
            {
                return Task.CompletedTask;
            }
        }
    }
}
