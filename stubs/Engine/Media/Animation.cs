// Stands in for UnityEngine.Animator, ParticleSystem and EllipsoidParticleEmitter (state only, nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        string state;

        public float speed { get; set; } = 1f;

        // The clips' animation events (the clips are art, not here), from the prefab manifest: "state or bool=Type.Method@seconds";
        // the default state, played whenever the Animator becomes active, is named "Entry".
        [SerializeField] string[] events;

        internal void OnBecameActive() => Play("Entry");

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { state = stateName; Fire(stateName); }

        public void SetBool(string name, bool value) { bools[name] = value; if (value) Fire(name); }

        void Fire(string trigger)
        {
            foreach (string e in events ?? new string[0])
            {
                string[] p = e.Split('=', '@');
                if (p[0] != trigger) continue;
                float at = Time.time + float.Parse(p[2], System.Globalization.CultureInfo.InvariantCulture) / speed;
                System.Action tick = null;
                tick = () =>
                {
                    if (Time.time < at) return;
                    EngineLoop.Ticked -= tick;
                    if (this && isActiveAndEnabled) Events.PersistentCall.Run(this, p[1], null);
                };
                EngineLoop.Ticked += tick;
            }
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class EllipsoidParticleEmitter : Component { }
}
