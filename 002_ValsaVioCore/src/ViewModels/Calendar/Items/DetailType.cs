/*
 * Calendar detail kinds: staff, inventory, external service, event, absence and construction site.
 */
using MvvmCross;

namespace ValsaVio.Core.ViewModels.Calendar.Items
{
    [Preserve(AllMembers = true)]
    public enum DetailType
    {
        Staff,
        Inventory,
        ExternalService,
        Event,
        Absence,
        ConstructionSite,
    }
}
