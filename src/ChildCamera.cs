/*
 * Each LateUpdate, copies the parent camera's orthographic size onto this camera. The parent must
 * have a Camera component.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ChildCamera : MonoBehaviour
{
    Camera m_Camera;
    Camera m_Parent;

    void Awake()
    {
        m_Camera = GetComponent<Camera>();
        m_Parent = transform.parent.GetComponent<Camera>();
    }

    void LateUpdate()
    {
        m_Camera.orthographicSize = m_Parent.orthographicSize;
    }
}
