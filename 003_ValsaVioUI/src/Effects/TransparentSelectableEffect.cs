using MvvmCross;
using Xamarin.Forms;

namespace ValsaVio.UI.Effects
{
    [Preserve(AllMembers = true)]
    public class TransparentSelectableEffect : RoutingEffect
    {
        /// <summary>
        /// The id "ValsaVio.TransparentSelectableEffect" comes from the class name, so renaming
        /// breaks resolution.
        /// </summary>
        public TransparentSelectableEffect() : base($"ValsaVio.{nameof(TransparentSelectableEffect)}")
        {
        }

        public bool IsBorderless { get; set; }

        public Color Color { get; set; }
    }
}
