/*
 * Turns pointer drags into clamped camera offsets on the shared other_Camera_Control instance:
 * horizontal movement changes yaw and vertical movement changes height.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class other_UI_Manage : MonoBehaviour, IDragHandler {
	float Movex;
	float Movey;
	public int MinHight;
	public int  MaxRation = 90;
	public int MinRation = -90;
	public int MaxHight = 30;
	public float factor = .15f;

	public void OnDrag (PointerEventData eventData)
		{  

			// With yaw 85, delta.x 100 and factor 0.15, the sum is 85 + 15 = 100, which is clamped
			// to MaxRation 90.
			Movex = other_Camera_Control.Instance.cameraRatationDiff.y +(eventData.delta.x*factor);
			if (Movex < MinRation)
			{
				Movex= MinRation;
			}
			if (Movex > MaxRation)
			{
				Movex= MaxRation;
			}

			Movey = other_Camera_Control.Instance.cameraDiff.y +(eventData.delta.y*factor);
			if (Movey < MinHight)
			{
				Movey= MinHight;
			}
			if (Movey > MaxHight)
			{
				Movey= MaxHight;
			}

			// Both vectors are rebuilt with zero x and z, so only their y components carry over.
			other_Camera_Control.Instance.cameraDiff = new Vector3 (0, Movey, 0);
			other_Camera_Control.Instance.cameraRatationDiff = new Vector3 (0, Movex, 0);

	}



}
