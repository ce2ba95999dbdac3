using UnityEngine;
using DG.Tweening;
public class UIRotate : MonoBehaviour
{
    Transform myTransform;

    public float speed;

    // Use this for initialization
    void Start()
    {
        myTransform = transform;
    }

    // Update is called once per frame
    void Update()
    {
        // speed is in degrees per frame, not per second, and turns about -Z.
        myTransform.Rotate(-Vector3.forward * speed, Space.Self);
    }
}
