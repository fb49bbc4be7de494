// Stand-in for UnityEngine.Resolution (engine screen type): a screen mode, width x height at a refresh rate.
namespace UnityEngine
{
    /// <summary>One screen mode.</summary>
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }
}
