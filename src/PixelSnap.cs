/*
 * Each LateUpdate, sets this object's local offset to the parent position's rounding error at
 * hundredths, plus a fixed z offset.
 */
using UnityEngine;

public class PixelSnap : MonoBehaviour
{
	Transform m_Parent;
	public float m_zOffset;
	void Awake ()
	{
		m_Parent = transform.parent;
	}

	void LateUpdate ()
	{
		Vector3 offset = Vector3.zero;
        // Offset is rounded minus actual, e.g. parent x 1.237 rounds to 1.24, giving 0.003.
        offset.x = Mathf.Round ( m_Parent.position.x * 100.0f ) / 100.0f - m_Parent.position.x;
        offset.y = Mathf.Round ( m_Parent.position.y * 100.0f ) / 100.0f - m_Parent.position.y;
        offset.z = m_zOffset;

        transform.localPosition = offset;
	}
}
