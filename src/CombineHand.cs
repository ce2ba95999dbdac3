using UnityEngine;

/// <summary>
/// Dresses the hand rig in the equipped gear: the arrow, bow and sight prefabs named by the three skin paths
/// are put on their mounts when the rig first becomes active.
/// </summary>
public class CombineHand : MonoBehaviour
{
	public string ArrowSkin { get; set; }

	public string BowSkin { get; set; }

	public string SightSkin { get; set; }

	[SerializeField]
	private Transform arrowRoot;

	[SerializeField]
	private Transform bowRoot;

	[SerializeField]
	private Transform sightRoot;

	void Start()
	{
		Combine(ArrowSkin, arrowRoot);
		Combine(BowSkin, bowRoot);
		Combine(SightSkin, sightRoot);
	}

	private void Combine(string path, Transform root)
	{
		if (string.IsNullOrEmpty(path))
		{
			return;
		}
		GameObject skin = Resources.Load<GameObject>(path);
		if (skin == null)
		{
			Debug.LogWarning("CombineHand: no prefab " + path);
			return;
		}
		GameObject ob = Instantiate(skin);
		ob.transform.SetParent(root, false);
	}
}
