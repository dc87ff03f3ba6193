/*
 * Appointment kinds with explicit values from 0 to 6. None is 0, so an unset field reads as None.
 */
using MvvmCross;

namespace ValsaVio.Core.Models.API
{
    [Preserve(AllMembers = true)]
    public enum AppointmentType
    {
        None = 0,
        Gliederung = 1,
        GliederungVorgang = 2,
        Projekt = 3,
        Gruppe = 4,
        GliederungMeilenstein = 5,
        Note = 6
    }
}
