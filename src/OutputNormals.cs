/*
 * Every LateUpdate, renders the attached camera again with Shader replacing its objects' shaders.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class OutputNormals : MonoBehaviour {

	public Shader Shader;

	Camera m_Camera;

	void Awake()
	{
		m_Camera = GetComponent<Camera>();
	}

	void LateUpdate ()
	{
		m_Camera.RenderWithShader(Shader, null);
	}

}
