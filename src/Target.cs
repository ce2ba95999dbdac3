using UnityEngine;

/// <summary>
/// An archery target: ten rings around each face centre, the inner half of the 10 ring being the X (11).
/// Distances are measured in the face's plane, in metres.
/// </summary>
public class Target : MonoBehaviour
{
	public int PlayerIndex { get; set; }

	/// <summary>
	/// Where the last arrow stuck; the camera looks there, or at the first centre while it is null.
	/// </summary>
	public Transform HitSurface { get; set; }

	// Face centres (the prefab's ring centres, facing -z).
	[SerializeField]
	private Transform[] centers;

	// Outer edge of ring 1; each ring is a tenth of it.
	[SerializeField]
	private float radius = 0.8f;

	public Transform GetTargetCenter(int index)
	{
		return centers != null && index < centers.Length ? centers[index] : transform;
	}

	/// <summary>
	/// Single player: 11 for the X, 10..1 by ring, 0 off the rings. The nearest face counts.
	/// </summary>
	public int GetGradeByHitPos(Vector3 hitPos)
	{
		float best = float.MaxValue;
		int count = centers != null && centers.Length > 0 ? centers.Length : 1;
		for (int i = 0; i < count; i++)
		{
			best = Mathf.Min(best, FaceOffset(GetTargetCenter(i), hitPos).magnitude);
		}
		return GradeByDistance(best);
	}

	/// <summary>
	/// PvP: the same grade with the distance from the first centre and the angle around it, from which
	/// GetHitPosByDistance puts the arrow back.
	/// </summary>
	public OneShotData GetGradeByHitPosPvp(Vector3 hitPos, int playerIndex)
	{
		Vector2 offset = FaceOffset(GetTargetCenter(0), hitPos);
		OneShotData data = new OneShotData();
		data.valid = true;
		data.distance = offset.magnitude;
		data.result = GradeByDistance(data.distance);
		data.angle = Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg;
		return data;
	}

	// A recorded shot keeps only its distance, so the angle is drawn at random.
	public Vector3 GetHitPosByDistance(float distance)
	{
		return GetHitPosByDistance(distance, Random.Range(0f, 360f));
	}

	public Vector3 GetHitPosByDistance(float distance, float angle)
	{
		Transform center = GetTargetCenter(0);
		float rad = angle * Mathf.Deg2Rad;
		return center.position + center.rotation * new Vector3(Mathf.Cos(rad) * distance, Mathf.Sin(rad) * distance, 0f);
	}

	private int GradeByDistance(float distance)
	{
		if (distance <= radius * 0.05f)
		{
			return 11;
		}
		if (distance >= radius)
		{
			return 0;
		}
		return 10 - (int)(distance / (radius * 0.1f));
	}

	private static Vector2 FaceOffset(Transform center, Vector3 hitPos)
	{
		Vector3 local = Quaternion.Inverse(center.rotation) * (hitPos - center.position);
		return new Vector2(local.x, local.y);
	}
}
