/*
 * Turns the object in 30-degree steps around Z, one step each time the serialized interval runs
 * out.
 */
using UnityEngine;

public class LoadingIcon : MonoBehaviour {
	Transform transform_;
	[SerializeField]
	float timer;
	float temp;

	void Start () {

		transform_ = transform;
		temp = timer;
	}
	
	void Update () {

		timer -= Time.deltaTime;
	}
	void LateUpdate()
	{
		if (timer <= 0) {
			transform_.Rotate(Vector3.back * 30);
			timer = temp;		
		}
	}

}
