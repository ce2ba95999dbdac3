// Stands in for UnityEngine.Component and UnityEngine.Behaviour.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObj;

        public GameObject gameObject => gameObj;
        public Transform transform => gameObj?.t;
        public string tag { get => gameObj.tag; set => gameObj.tag = value; }
        /// <summary>
        /// An undefined tag just compares unequal in this stub, unlike Unity, which logs an error
        /// for a tag missing from the tag list.
        /// </summary>
        public bool CompareTag(string tag) => gameObj.tag == tag;

        internal override string LcGetName() => gameObj != null ? gameObj.name : base.LcGetName();
        internal override void LcSetName(string value) { if (gameObj != null) gameObj.name = value; else base.LcSetName(value); }

        public T GetComponent<T>() => gameObj.GetComponent<T>();
        public Component GetComponent(Type type) => gameObj.GetComponent(type);
        public T[] GetComponents<T>() => gameObj.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObj.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => gameObj.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObj.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObj.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObj.GetComponentInParent<T>();

        public void SendMessage(string methodName) => gameObj.SendMessage(methodName, null);
        public void SendMessage(string methodName, object value) => gameObj.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        internal bool lcEnabled = true;

        public bool enabled
        {
            get => lcEnabled;
            set
            {
                if (lcEnabled == value) return;
                lcEnabled = value;
                if (this is MonoBehaviour mb && gameObj != null && gameObj.activeInHierarchy)
                {
                    if (value) mb.LcActivate(); else mb.LcDeactivate();
                }
            }
        }

        public bool isActiveAndEnabled => lcEnabled && gameObj != null && gameObj.activeInHierarchy;
    }
}
