using MvvmCross;
using ValsaVio.UI.Effects;
using Xamarin.Forms;

namespace ValsaVio.UI.Effects
{
    [Preserve(AllMembers = true)]
    public class ShadowEffect : RoutingEffect
    {
        /// <summary>
        /// The id "ValsaVio.ShadowEffect" comes from the class name, so renaming breaks platform
        /// resolution.
        /// </summary>
        public ShadowEffect() : base($"ValsaVio.{nameof(ShadowEffect)}")
        {
        }

        public float Radius { get; set; }

        public float DistanceX { get; set; }

        public float DistanceY { get; set; }
    }
}
