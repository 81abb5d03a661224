// Stand-in for the FullInspector and FullSerializer editor libraries: the base behaviour, the category attribute and shared instances.
using System;
using UnityEngine;

namespace FullInspector
{
    /// <summary>A MonoBehaviour whose Awake subclasses extend.</summary>
    public class BaseBehavior : MonoBehaviour
    {
        protected virtual void Awake() { }
    }

    public class InspectorCategoryAttribute : Attribute
    {
        public InspectorCategoryAttribute(string category) { }
    }

    [Serializable]
    public class SharedInstance<T>
    {
        public T Instance;
    }
}

namespace FullSerializer
{
    internal static class Marker { }
}
