// Stand-in for the standard assets' cinematic image effects: plain components that draw nothing.
using System;
using UnityEngine;

namespace UnityStandardAssets.CinematicEffects
{
    public class AntiAliasing : MonoBehaviour { }

    public class AmbientOcclusion : MonoBehaviour { }

    public class DepthOfField : MonoBehaviour
    {
        [Serializable]
        public class FocusSettings
        {
            public Transform transform;
            public float focusPlane;
        }

        public FocusSettings focus = new FocusSettings();
    }

    public class MotionBlur : MonoBehaviour { }

    public class TonemappingColorGrading : MonoBehaviour { }
}
