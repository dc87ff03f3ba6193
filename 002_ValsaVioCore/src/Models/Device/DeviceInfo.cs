/*
 * Immutable manufacturer, model and code name of a device.
 */
using System;
using MvvmCross;

namespace ValsaVio.Core.Models.Device
{
    [Preserve(AllMembers = true)]
    public sealed class DeviceInfo
    {
        public string CodeName { get; }

        public string Manufacturer { get; }

        public string Model { get; }

        /// <summary>
        /// Each argument is required: a null throws ArgumentNullException naming it, while empty
        /// strings are accepted.
        /// </summary>
        public DeviceInfo(string manufacturer, string model, string codeName)
        {
            Manufacturer = manufacturer ?? throw new ArgumentNullException(nameof(manufacturer));
            Model = model ?? throw new ArgumentNullException(nameof(model));
            CodeName = codeName ?? throw new ArgumentNullException(nameof(codeName));
        }
    }
}
