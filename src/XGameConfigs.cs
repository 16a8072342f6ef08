using UnityEngine;

/// <summary>
/// Holds the cars the race plays with; the showroom writes its car into cars[0].
/// </summary>
public class XGameConfigs : MonoBehaviour {
	public static XGameConfigs instance;
	public CarConfig[] cars = { new CarConfig () };

	void Awake()
	{
		instance = this;
	}
}

public class CarConfig {
	public string name;
	public float topSpeed, acc, nosSpeed, handle;
	public GameObject lowpoly;
}
