using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ValsaVio.UI.Effects
{
    [Preserve(AllMembers = true)]
    public class KeyboardAutohideEffect : RoutingEffect
    {
        /// <summary>
        /// Resolves to "ValsaVio.KeyboardAutohideEffect", so renaming the class changes the required
        /// platform registration.
        /// </summary>
        public KeyboardAutohideEffect() : base($"ValsaVio.{nameof(KeyboardAutohideEffect)}")
        {
        }
    }
}
