using UnityEngine;

/// <summary>
/// Spins its object about the local Z axis by one degree each frame.
/// </summary>
public class ArrowAround : MonoBehaviour {

	public ArrowAround () {
	}

	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		// The rate depends on frame rate: 60 fps gives 60 degrees per second.
		transform.Rotate(new Vector3(0f,0f,1f),Space.Self);
	}
}
