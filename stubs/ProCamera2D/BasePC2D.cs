// Stand-in for ProCamera2D's extension base and ProCamera2DPixelPerfect (ProCamera2D asset): the pixel-perfect zoom level, kept as set.
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    /// <summary>Base of the camera extensions.</summary>
    public abstract class BasePC2D : MonoBehaviour { }

    /// <summary>Pixel-perfect extension; only its integer zoom is modelled.</summary>
    public class ProCamera2DPixelPerfect : BasePC2D
    {
        [SerializeField] int m_Zoom = 1;

        public int Zoom { get { return m_Zoom; } set { m_Zoom = value; } }
    }
}
