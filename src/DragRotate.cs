using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A horizontal drag turns this object about Y; for example a 40-pixel drag times 0.5 turns it 20 degrees.
/// </summary>
public class DragRotate : MonoBehaviour, IDragHandler {
	public float factor = .5f;

	public void OnDrag (PointerEventData eventData)
	{
		transform.localEulerAngles += new Vector3 (0, -eventData.delta.x * factor, 0);
	}
}
