/*
 * Holds static references to the current scene's transform and its controller object.
 */
using UnityEngine;

public class ManagerScene
{
	static public Transform CurScene{ set;get;}
	static public GameObject CurSceneController{ set;get;}
}
