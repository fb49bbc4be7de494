// Stand-in for UnityEngine.UI.Graphic (engine UI): a colour held as set, and colour fades of its CanvasRenderer run frame by frame.
using System;
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Base of the UI graphics. CrossFadeColor fades the CanvasRenderer tint (not color) to the target.</summary>
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;
        [NonSerialized] Coroutine m_Fade;

        public Color color { get { return m_Color; } set { m_Color = value; } }

        /// <summary>Fades the tint over duration seconds (real time when ignoreTimeScale); alpha stays unless useAlpha.</summary>
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CanvasRenderer r = GetComponent<CanvasRenderer>();
            Color from = r.GetColor();
            if (!useAlpha) targetColor.a = from.a;
            if (m_Fade != null) { StopCoroutine(m_Fade); m_Fade = null; }
            if (duration <= 0f || !isActiveAndEnabled) { r.SetColor(targetColor); return; }
            m_Fade = StartCoroutine(Fade(r, from, targetColor, duration, ignoreTimeScale));
        }

        IEnumerator Fade(CanvasRenderer r, Color from, Color to, float duration, bool ignoreTimeScale)
        {
            for (float t = 0f; t < duration; )
            {
                yield return null;
                t += ignoreTimeScale ? Time.FrameStep : Time.deltaTime;
                r.SetColor(Color.Lerp(from, to, t / duration));
            }
            m_Fade = null;
        }
    }
}
