// Stand-in for UnityEngine.UI.MaskableGraphic (engine UI): the base of Image, Text and RawImage; adds nothing here.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
