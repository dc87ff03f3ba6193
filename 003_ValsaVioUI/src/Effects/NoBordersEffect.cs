using MvvmCross;
using Xamarin.Forms;

namespace ValsaVio.UI.Effects
{
    [Preserve(AllMembers = true)]
    public class NoBordersEffect : RoutingEffect
    {
        /// <summary>
        /// Resolves to "ValsaVio.NoBordersEffect", so renaming the class changes the required
        /// platform registration.
        /// </summary>
        public NoBordersEffect() : base($"ValsaVio.{nameof(NoBordersEffect)}")
        {
        }
    }
}
