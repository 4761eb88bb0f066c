/*
 * Pins the object to its parent's origin and, after cameras move in Update, turns it to share the
 * game camera's facing.
 */
using UnityEngine;

public class HFBillboard : MonoBehaviour 
{
	void LateUpdate() 
	{
		transform.localPosition = Vector3.zero;

		if(UnitControlManager.Instance.gameCamera != null)
		{
			transform.LookAt(transform.position + UnitControlManager.Instance.gameCamera.transform.rotation * Vector3.back, UnitControlManager.Instance.gameCamera.transform.rotation * Vector3.up);
		}
	}
}
