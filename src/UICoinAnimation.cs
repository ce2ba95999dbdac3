/*
 * Flies child images from a spawn point to a destination, each on a curve through a random point
 * in a ring around the spawn, starting at a random delay. Each image grows or shrinks toward
 * endSize along the way. The first landing sends Msg_FirstArrive; when the movement sequence ends,
 * Msg_AllArrive is sent and the object destroys itself. OnDisable sends Msg_AllArrive if it has
 * not gone out yet, so listeners still hear it after an interruption. The Animate overloads set
 * the sprite and, optionally, the start size and radius before starting.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UICoinAnimation : MonoBehaviour
{
    [SerializeField] private Image[] childImgs;
    [SerializeField] private AudioClip reachSound;
    [SerializeField] private Ease easeType;
    public float spawnDuration = 1f;
    [SerializeField] private Vector2 radiusRange = new Vector2(100f, 200f);
    [SerializeField] private Vector2 angleRange = new Vector2(0f, 360f);
    [SerializeField] private float moveDuraiton = 1f;

    private bool firstReach;
    private bool sendAllArrived;
    private AudioClip animSound;

    /// <summary>
    /// Children stay hidden until their own movement tween starts.
    /// </summary>
    private void Awake()
    {
        foreach (var img in childImgs)
        {
            img.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sends Msg_AllArrive if the object is disabled before the coroutine reaches it, so the
    /// message is still delivered.
    /// </summary>
    private void OnDisable()
    {
        StopAllCoroutines();
        if(!sendAllArrived)
        {
            UnsafeMsgCenter.Instance.RunListener("Msg_AllArrive", null);
            sendAllArrived = true;
        }
            
    }

    private void SetSprite(Sprite sprite)
    {
        foreach (var img in childImgs)
        {
            img.sprite = sprite;
        }
    }

    public void Animate(Sprite sprite, Vector3 spawnPos, Vector3 destPos, Vector2 endSize)
    {
        SetSprite(sprite);

        // On an inactive object only the sprite changes; nothing animates and no message is sent.
        if (gameObject.activeInHierarchy)
            StartCoroutine(CoinAnim(spawnPos, destPos, endSize));
    }

    public void Animate(Sprite sprite, Vector3 spawnPos, Vector3 destPos, Vector2 radiusRange, Vector2 startSize, Vector2 endSize)
    {
        // Replaces the serialized radius range for this run and any later one.
        this.radiusRange = radiusRange;
        foreach (var img in childImgs)
        {
            img.rectTransform.sizeDelta = startSize;
        }

        Animate(sprite, spawnPos, destPos, endSize);
    }


    public void Animate(Sprite sprite, Vector3 spawnPos, Vector3 destPos, Vector2 startSize, Vector2 endSize)
    {
        foreach (var img in childImgs)
        {
            img.rectTransform.sizeDelta = startSize;
        }

        Animate(sprite, spawnPos, destPos, endSize);
    }

    private IEnumerator CoinAnim(Vector3 spawnPos, Vector3 destPos, Vector2 endSize)
    {
        if(animSound != null)
        {
            firstReach = false;
        }

        transform.position = spawnPos;
        // The spawn position is set first, so the destination is converted into this object's
        // local space, in which the children's local paths run.
        var destLocalPos = transform.InverseTransformPoint(destPos);

        Sequence seq = DOTween.Sequence();
        Sequence seqScale = DOTween.Sequence();
        for (int i = 0; i < childImgs.Length; i++)
        {
            var childGo = childImgs[i].gameObject;
            // Random start delay between 0 and spawnDuration.
            float delay = Random.Range(0f, spawnDuration);

            childImgs[i].transform.localPosition = Vector3.zero;
            // The midpoint is an up vector of random length within radiusRange rotated by a random
            // angle. Example: length 150 at 90 degrees gives (-150, 0, 0).
            var midPoint = Quaternion.Euler(0, 0, Random.Range(angleRange.x, angleRange.y)) *
                (Vector3.up * Random.Range(radiusRange.x, radiusRange.y));
            var path = new Vector3[3] { Vector3.zero, midPoint, destLocalPos };
            var movementTween = childImgs[i].rectTransform
                .DOLocalPath(path, moveDuraiton, PathType.CatmullRom, PathMode.Full3D)
                .SetEase(easeType);

            // The size tween lasts 60% of the move and starts at 40% of it, so it ends with the
            // move. With moveDuraiton 1 it runs from 0.4 s to 1 s after the image's delay.
            var scaleTween = childImgs[i].rectTransform
                .DOSizeDelta(endSize, moveDuraiton * 0.6f)
                .SetEase(easeType);

            // Activating on start keeps delayed images invisible during their wait.
            movementTween.OnStart(() => { childGo.SetActive(true); });
            movementTween.OnComplete(() =>
            {
                childGo.SetActive(false);
                if (reachSound != null)
                    SoundManager.GetInstance().PlayEffect(reachSound, 1f, false);

                childGo.SetActive(false);
                // Only the first image to land sends Msg_FirstArrive, with spawnDuration as the
                // payload.
                if (!firstReach)
                {
                    firstReach = true;
                    UnsafeMsgCenter.Instance.RunListener("Msg_FirstArrive", spawnDuration);
                }
            });



            // The first image is appended at time 0, so one coin always starts immediately; the
            // rest are inserted at their random delays.
            if (i == 0)
            {
                seq.Append(movementTween);
                seqScale.Insert(moveDuraiton * 0.4f, scaleTween);
            }
            else
            {
                seq.Insert(delay, movementTween);
                seqScale.Insert(delay + moveDuraiton * 0.4f, scaleTween);
            }
        }

        // Waits only on the movement sequence, which lasts up to spawnDuration plus moveDuraiton.
        // The object is destroyed one frame after Msg_AllArrive.
        yield return seq.WaitForCompletion();
        UnsafeMsgCenter.Instance.RunListener("Msg_AllArrive", null);
        sendAllArrived = true;
        yield return null;
        Destroy(gameObject);
    }

}
