/*
 * Spins a rigidbody wheel about its local X axis with arrow-key torque, and passes its spin rate,
 * scaled and clamped, to a material float on an optional renderer.
 */
using UnityEngine;
public class ExampleWheelController : MonoBehaviour {
	public float acceleration;
	public Renderer motionVectorRenderer;
	private Rigidbody m_Rigidbody;
	static class Uniforms
	{
		internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
	}
	void Start () {
		m_Rigidbody = GetComponent<Rigidbody>();
		// Raises the rigidbody's default cap on spin speed.
		m_Rigidbody.maxAngularVelocity = 100;
	}
	void Update () {
		if (Input.GetKey(KeyCode.UpArrow)) {
			m_Rigidbody.AddRelativeTorque(new Vector3(-1 * acceleration, 0, 0), ForceMode.Acceleration);
		}
		else if (Input.GetKey(KeyCode.DownArrow)) {
			m_Rigidbody.AddRelativeTorque(new Vector3(1 * acceleration, 0, 0), ForceMode.Acceleration);
		}
		// A spin of -20 rad/s gives 0.2, and the clamp below holds the value at 0.25 from 25 rad/s
		// onward.
		float val = -m_Rigidbody.angularVelocity.x/100;
		if (motionVectorRenderer) {
			motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(val, -0.25f, 0.25f));
		}
   	}
}
