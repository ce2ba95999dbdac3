// Stand-in for the Spine runtime (Spine, Spine.Unity): tracks play named animations of 1 s each, ticked by EngineLoop.Ticked.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Spine
{
    public class TrackEntry
    {
        internal string name;
        internal bool loop;
        internal float delay;
        internal float trackTime;
        public float TimeScale { get; set; } = 1f;
    }

    public class Skeleton
    {
        /// <summary>
        /// Empty in this stub; in Spine this puts every bone and slot back to the setup pose, so
        /// nothing changes here.
        /// </summary>
        public void SetToSetupPose() { }
    }

    public class AnimationState
    {
        internal const float AnimationLength = 1f;
        internal readonly Spine.Unity.SkeletonGraphic owner;
        readonly Dictionary<int, List<TrackEntry>> tracks = new Dictionary<int, List<TrackEntry>>();
        bool ticking;

        public float TimeScale { get; set; } = 1f;

        internal AnimationState(Spine.Unity.SkeletonGraphic owner) { this.owner = owner; }

        /// <summary>
        /// Any name is taken and lasts one second in this stub; Spine looks the name up in the
        /// skeleton data and throws when it is not found.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var e = new TrackEntry { name = animationName, loop = loop };
            tracks[trackIndex] = new List<TrackEntry> { e };
            StartTicking();
            return e;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            List<TrackEntry> q;
            if (!tracks.TryGetValue(trackIndex, out q) || q.Count == 0) return SetAnimation(trackIndex, animationName, loop);
            var e = new TrackEntry { name = animationName, loop = loop, delay = delay };
            q.Add(e);
            return e;
        }

        void StartTicking()
        {
            if (ticking) return;
            ticking = true;
            EngineLoop.Ticked += Tick;
        }

        // Each animation lasts 1 s; a queued one starts when the current one ends (or delay seconds after it began).
        void Tick()
        {
            if (owner == null) { EngineLoop.Ticked -= Tick; ticking = false; return; }
            if (owner.freeze || !owner.gameObject.activeInHierarchy) return;
            foreach (List<TrackEntry> q in tracks.Values)
            {
                if (q.Count == 0) continue;
                TrackEntry cur = q[0];
                cur.trackTime += Time.deltaTime * TimeScale * cur.TimeScale;
                while (q.Count > 1 && cur.trackTime >= (q[1].delay > 0 ? q[1].delay : AnimationLength + q[1].delay))
                {
                    float over = cur.trackTime - (q[1].delay > 0 ? q[1].delay : AnimationLength + q[1].delay);
                    q.RemoveAt(0);
                    cur = q[0];
                    cur.trackTime = over;
                }
                if (q.Count == 1 && cur.loop && cur.trackTime >= AnimationLength) cur.trackTime %= AnimationLength;
            }
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonGraphic : MaskableGraphic
    {
        Spine.AnimationState state;
        readonly Skeleton skeleton = new Skeleton();
        public bool freeze;

        public Spine.AnimationState AnimationState { get { if (state == null || !ReferenceEquals(state.owner, this)) state = new Spine.AnimationState(this); return state; } }
        public Skeleton Skeleton { get { return skeleton; } }
    }
}
