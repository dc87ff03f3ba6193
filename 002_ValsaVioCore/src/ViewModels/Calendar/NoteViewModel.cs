/*
 * Shows the title and notes of one appointment passed in at navigation, and closes itself on
 * cancel. Prepare fills Title and Body once, and these are plain properties without change
 * notification.
 */
using System;
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using ValsaVio.Core.Adapters;
using ValsaVio.Core.Models.API;
using static ValsaVio.Core.Models.API.AppointmentsResponseModel;

namespace ValsaVio.Core.ViewModels.Calendar
{
    [Preserve(AllMembers = true)]
    public class NoteViewModel : ViewModelBase<AppointmentModel>
    {
        private ICommand _cancelCommand;

        public ICommand CancelCommand => _cancelCommand ??= new MvxAsyncCommand(async () => await CloseAsync());

        public string Title { get; protected set; }

        public string Body { get; protected set; }

        public NoteViewModel(
            ILocaleAdapter localeAdapter,
            IDeviceInfoAdapter deviceInfoAdapter,
            IMvxNavigationService navigationService
        ) : base(localeAdapter, deviceInfoAdapter, navigationService)
        {
        }

        public override void Prepare(AppointmentModel parameter)
        {
            // Note models get a two-line title: a construction-site note puts PrjDescr first, and
            // any other note puts Bezeichnung first.
            if (parameter.IsNoteModel())
            {
                if (parameter.IsConstructionSiteModel())
                {
                    Title = $"{parameter.PrjDescr}{Environment.NewLine}{parameter.Bezeichnung}";
                }
                else
                {
                    Title = $"{parameter.Bezeichnung}{Environment.NewLine}{parameter.PrjDescr}";
                }
            }
            else
            {
                // Other appointments use Bezeichnung alone as the title.
                Title = parameter.Bezeichnung;
            }

            Body = parameter.Notizen;
        }
    }
}
