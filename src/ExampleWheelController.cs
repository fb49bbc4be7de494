/*
 * Each frame, the up and down arrows spin the rigidbody about its local X axis, and its X angular
 * velocity is scaled into a clamped _MotionAmount on an optional renderer's material.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour
{
    public float acceleration;
    public Renderer motionVectorRenderer;

    private Rigidbody m_Rigidbody;

    // Start is called before the first frame update
    void Start()
    {
        // Needs a Rigidbody on the same object, since Update uses it without a check.
        m_Rigidbody = GetComponent<Rigidbody>();

        // Set the maximum angular velocity.
        m_Rigidbody.maxAngularVelocity = 100f;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
        {
            // Up wins when both arrows are held, as Down is only an else branch.
            m_Rigidbody.AddRelativeTorque(new Vector3(-1f * acceleration, 0, 0), ForceMode.Acceleration);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(1f * acceleration, 0, 0), ForceMode.Acceleration);
        }

        // E.g. X angular velocity -30 gives 0.3, clamped to 0.25, so any speed past 25 saturates.
        float motionAmount = -m_Rigidbody.angularVelocity.x / 100;
        if (motionVectorRenderer)
        {
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(motionAmount, -0.25f, 0.25f));
        }
    }

    static class Uniforms
    {
        /// <summary>
        /// The property ID is looked up once instead of on every SetFloat.
        /// </summary>
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }
}
