using UnityEngine;

/// <summary>
/// Each frame the camera takes the pose it started with, raised by cameraDiff and turned by cameraRatationDiff.
/// </summary>
public class other_Camera_Control : MonoBehaviour {
	public static other_Camera_Control Instance;
	public Vector3 cameraDiff;
	public Vector3 cameraRatationDiff;
	Vector3 startPosition, startEulerAngles;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		startPosition = transform.localPosition;
		startEulerAngles = transform.localEulerAngles;
	}

	void Update()
	{
		transform.localPosition = startPosition + cameraDiff;
		transform.localEulerAngles = startEulerAngles + cameraRatationDiff;
	}
}
