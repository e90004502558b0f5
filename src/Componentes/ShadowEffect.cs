/*
 * Cross-platform shadow settings; the base id must match a platform effect's group and export
 * name, or no shadow is drawn.
 */
using Xamarin.Forms;

namespace Componentes
{
    public class ShadowEffect : RoutingEffect
    {
        public float Radius { get; set; }
        public Color Color { get; set; }
        public float DistanceX { get; set; }
        public float DistanceY { get; set; }

        public ShadowEffect() : base("TalteNor.ShadowEffectRenderer")
        {
        }
    }
}
