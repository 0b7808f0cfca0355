/*
 * Moves the object along its local x axis at 50 units per second, resetting it to basePos once its
 * world x passes moveToPos.x.
 */
using UnityEngine;

public class CloudControl : MonoBehaviour {
	
	public Vector3 moveToPos;
	public Vector3 basePos;
	void Start () {
	}
	
	void Update () {
		transform.Translate(Vector3.right * Time.deltaTime * 50);
		if(transform.position.x > moveToPos.x){
			transform.position = basePos;
		}
	}
}
