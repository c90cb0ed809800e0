/*
 * Spins a rigidbody wheel about its local X axis with the up and down arrow keys and passes the
 * spin rate to a material for a motion effect. Angular velocity is negated, divided by 100 and
 * clamped to plus or minus 0.25, so -20 rad/s gives 0.2.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour
{
    public float acceleration;
    public Renderer motionVectorRenderer;

    private Rigidbody m_Rigidbody;

    private static class Uniforms
    {
        /// <summary>
        /// The property ID is looked up once and cached rather than each frame.
        /// </summary>
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }

    private void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // Raises the angular speed cap above Unity's default so the torque can keep building
        // speed.
        m_Rigidbody.maxAngularVelocity = 100;
    }

    private void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(-1 * acceleration, 0, 0), ForceMode.Acceleration);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(1 * acceleration, 0, 0), ForceMode.Acceleration);
        }

        var w = -m_Rigidbody.angularVelocity.x / 100;
        if (motionVectorRenderer)
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(w, -0.25f, 0.25f));
    }
}
