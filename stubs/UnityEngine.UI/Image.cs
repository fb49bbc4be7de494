// Stand-in for UnityEngine.UI.Image (engine UI): sprite, override sprite, fill amount and aspect flag held as set.
namespace UnityEngine.UI
{
    /// <summary>A UI sprite. overrideSprite reads back the sprite shown: the override if set, else sprite.</summary>
    public class Image : MaskableGraphic
    {
        Sprite m_Sprite;
        [System.NonSerialized] Sprite m_OverrideSprite;
        float m_FillAmount = 1f;
        bool m_PreserveAspect;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } set { m_OverrideSprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public bool preserveAspect { get { return m_PreserveAspect; } set { m_PreserveAspect = value; } }
    }
}
