using UnityEngine;

public class Control : MonoBehaviour {

	public GameObject go;
	private RaycastHit hit;
	private Ray ray;
	public LayerMask layer;
	public Camera camera;

	public bool PC;
	public GameObject currentGo;

	//Para la rotacion
	Vector2 touchPoint;
	Vector3 posAnterior;
	public Vector3 posActual;

	private Quaternion rotation;
	private float initCompassHeading, rotationY;

	void Start() 
	{

		PC = Application.isEditor;
	}

	/// <summary>
	/// Only this method sets the zero point; until it runs, yaw follows the raw compass heading.
	/// </summary>
	void InitCompassHeading() {
		//Need to be inverted, since rotationY is inverted here.
		initCompassHeading = -rotationY + Input.compass.magneticHeading;   
	}

	void LateUpdate() 
	{
		//With the x component of the accelerometer and y component of the computed heading, preform a slerp to
		Vector3 acceleration = Input.acceleration;
		// Tilt angle from the accelerometer; x is scaled by 0.01 so sideways lean barely affects
		// pitch, and the sign of y keeps the angle on the correct side when the device is upside
		// down.
		float pitch = Mathf.Rad2Deg * Mathf.Atan(-acceleration.z / (Mathf.Sign(acceleration.y) * Mathf.Sqrt((acceleration.y * acceleration.y) + (acceleration.x * acceleration.x) * 0.01f)));
		float roll = Mathf.Rad2Deg * Mathf.Atan(-acceleration.x / Mathf.Sqrt((acceleration.z * acceleration.z) + (acceleration.y * acceleration.y)));
		// Eases toward the target at a rate of deltaTime*4, so at 60 fps each frame covers about
		// 7% of the remaining gap.
		rotation = Quaternion.Slerp(rotation, Quaternion.Euler(-pitch, Input.compass.magneticHeading - initCompassHeading, roll), Time.deltaTime * 4.0f);

		transform.localRotation = rotation;

	}
}
