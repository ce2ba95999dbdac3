/*
 * Extension methods that either change one world-space position axis of a Transform, or reset it
 * to origin, identity rotation and unit scale in world or local space.
 */
using UnityEngine;

public static class TransformExtension
{
    #region Transform

    public static void SetX(this Transform transform, float x)
    {
        // The other two components are copied from the current world position, because position
        // returns a Vector3 copy whose fields cannot be set in place.
        Vector3 newPos = new Vector3(x, transform.position.y, transform.position.z);
        transform.position = newPos;
    }

    public static void SetY(this Transform transform, float y)
    {
        Vector3 newPos = new Vector3(transform.position.x, y, transform.position.z);
        transform.position = newPos;
    }

    public static void SetZ(this Transform transform, float z)
    {
        Vector3 newPos = new Vector3(transform.position.x, transform.position.y, z);
        transform.position = newPos;
    }

    public static void ResetTransformWorld(this Transform transform)
    {
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;
        // Scale is always reset locally, since Transform has no world-scale setter.
        transform.localScale = Vector3.one;
    }

    public static void ResetTransformLocal(this Transform transform)
    {
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }

    #endregion
}
