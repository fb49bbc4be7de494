using UnityEngine;
using UnityEngine.UI;

/* This script matches the color of the targetted object. */
[RequireComponent(typeof(UnityEngine.UI.Graphic))]
public class ColorMatch : MonoBehaviour {

    private UnityEngine.UI.Graphic m_MyGraphic;

    [SerializeField]
    private UnityEngine.UI.Graphic m_CopyTargetGraphic;

    /// <summary>
    /// Both targets must be assigned. The colours multiply channel by channel, alpha included, so
    /// red 0.5 times red 0.8 gives 0.4.
    /// </summary>
    [SerializeField]
    private CanvasRenderer m_CopyTargetRenderer;

    private void Awake() { m_MyGraphic = GetComponent<UnityEngine.UI.Graphic>(); }

    /* Updates the graphic to match the color exactly. */
    private void Update() { m_MyGraphic.color = m_CopyTargetGraphic.color * m_CopyTargetRenderer.GetColor(); }
}
