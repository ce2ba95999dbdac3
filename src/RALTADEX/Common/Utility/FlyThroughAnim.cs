/*
 * Animates the object's children in a looping, staggered fly-through. Awake records each child's
 * anchored position as its rest position. OnEnable moves every child posOffset to the right and
 * builds a DOTween sequence. In it each child slides in to rest, stays for enterStay, then slides
 * out posOffset to the left, and the whole sequence repeats. OnDisable kills the sequence so that
 * re-enabling builds a fresh one.
 */
using UnityEngine;
using RALTADEX.Utility;
using DG.Tweening;

namespace RALTADEX.Common.Utility
{
    public class FlyThroughAnim : MonoBehaviour {
        [SerializeField]
        private float posOffset = 1000;
        [SerializeField]
        private float enterDelay = 0.2f;
        [SerializeField]
        private float enterDuration = 0.5f;
        [SerializeField]
        private float enterStay = 1f;
        [SerializeField]
        private Ease enterType;
        [SerializeField]
        private Ease leaveType;

        /// <summary>
        /// Index i in childTrans and initPos refers to the same child, in hierarchy order.
        /// </summary>
        private RectTransform[] childTrans;
        private Vector2[] initPos;
        private Sequence animSeq;

        void Awake()
        {
            childTrans = new RectTransform[transform.childCount];
            initPos = new Vector2[transform.childCount];
            for (int i = 0; i < transform.childCount; i++)
            {
                childTrans[i] = transform.GetChild(i).GetComponent<RectTransform>();
                initPos[i] = childTrans[i].anchoredPosition;
            }
        }

        void OnEnable()
        {
            DoAnim();
        }
        void OnDisable()
        {
            if (animSeq != null)
            {
                animSeq.Kill();
                animSeq = null;
            }
        }
        private void DoAnim()
        {
            ResetPosition();

            animSeq = DOTween.Sequence();
            // Child 0 starts entering at time 0, so the object needs at least one child.
            animSeq.Append(childTrans[0].DOAnchorPos(initPos[0], enterDuration).SetEase(enterType));
            // With the defaults (duration 0.5, stay 1), child 0 starts leaving at 1.5 and is gone
            // by 2.0.
            animSeq.Insert(enterDuration + enterStay, childTrans[0].DOAnchorPos(initPos[0] - Vector2.right * posOffset, enterDuration).SetEase(leaveType));

            for (int i = 1; i < childTrans.Length; i++)
            {
                animSeq.Insert(i * enterDelay, childTrans[i].DOAnchorPos(initPos[i], enterDuration).SetEase(enterType));
                // Child i leaves enterDuration + enterStay after its own entry: with delay 0.2,
                // child 2 enters at 0.4 and leaves from 1.9 to 2.4.
                animSeq.Insert(i * enterDelay + enterStay + enterDuration, childTrans[i].DOAnchorPos(initPos[i] - Vector2.right * posOffset, enterDuration).SetEase(leaveType));
            }
            animSeq.SetLoops(-1);
        }
        private void ResetPosition()
        {
            for (int i = 0; i < childTrans.Length; i++)
            {
                // Each child begins offscreen to the right, so the entry tween moves it from there
                // to its rest position.
                childTrans[i].anchoredPosition = initPos[i] + Vector2.right * posOffset;
            }
        }
        /// <summary>
        /// These inspector defaults set enterDelay to 0.1, unlike the field initializer's 0.2.
        /// </summary>
        private void Reset()
        {
            posOffset = 1000;
            enterDelay = 0.1f;
            enterDuration = 0.5f;
            enterStay = 1;

            enterType = Ease.OutExpo;
            leaveType = Ease.InExpo;

        }
    }

}
