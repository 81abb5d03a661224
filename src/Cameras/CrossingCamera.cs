/*
 * Drives the single scene camera, which eases toward a desired pose recomputed in every
 * LateUpdate. While the intro screen is shown that pose comes from the current intro waypoint;
 * otherwise it comes from the selected CameraPosition relative to the player car. Update widens
 * the field of view near top speed, and FixedUpdate keeps child rigidbodies at the camera's
 * position. CameraPosition and CameraIntro register through the static Instance, and the Teleport
 * methods snap to the desired pose at frame end instead of easing.
 */
using Crossing.Interface;
using Crossing.Levels;
using Crossing.Levels.Traffic;
using FullInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityStandardAssets.CinematicEffects;

namespace Crossing.Cameras
{
    public class CrossingCamera : BaseBehavior
    {
        [InspectorCategory("Setup")]
        public CameraPosition Position;
        [InspectorCategory("Setup")]
        public CameraIntro Intro;
        [InspectorCategory("Setup")]
        public List<CameraPosition> Positions = new List<CameraPosition>();
        [InspectorCategory("Setup")]
        public Camera UICamera;
        [InspectorCategory("Setup"), FormerlySerializedAs("LookInterpolation")]
        public float DefaultLookInterpolation;
        [InspectorCategory("Setup"), FormerlySerializedAs("MoveInterpolation")]
        public float DefaultMoveInterpolation;
        [InspectorCategory("Setup")]
        public LayerMask GroundMask;
        [InspectorCategory("Fov")]
        public float MinFov;
        [InspectorCategory("Fov")]
        public float MaxFov;
        [InspectorCategory("Fov")]
        public float DefaultFov;
        /// <summary>
        /// Holds the car chassis frame and velocity, refreshed whenever UpdateGameDesired finds
        /// both a car and a preset.
        /// </summary>
        private Vector3 lastTargetPosition;
        private Vector3 lastTargetForward;
        private Vector3 lastTargetRight;
        private Vector3 lastTargetUp;
        private Vector3 lastTargetVelocity;
        /// <summary>
        /// desiredPosition persists between frames, so a branch that doesn't assign it leaves the
        /// previous target in place.
        /// </summary>
        private Vector3 desiredPosition;
        private Quaternion desiredRotation;
        private float desiredFov;

        [NonSerialized]
        public Camera Camera;
        /// <summary>
        /// Set in Awake, so it is ready for the Start methods of CameraPosition and CameraIntro
        /// that register through it.
        /// </summary>
        [NonSerialized]
        public static CrossingCamera Instance;

        private List<Rigidbody> zoneRigidbodies = new List<Rigidbody>();

        private AntiAliasing antialiasing;
        private AmbientOcclusion ambientOcclusion;
        private DepthOfField depthOfField;
        private MotionBlur motionBlur;
        private TonemappingColorGrading tonemapping;

        protected override void Awake()
        {
            base.Awake();

            Instance = this;
            Camera = GetComponent<Camera>();
            GetComponentsInChildren(zoneRigidbodies);
            antialiasing = GetComponent<AntiAliasing>();
            ambientOcclusion = GetComponent<AmbientOcclusion>();
            depthOfField = GetComponent<DepthOfField>();
            motionBlur = GetComponent<MotionBlur>();
            tonemapping = GetComponent<TonemappingColorGrading>();

            // HDR is turned off on mobile and WebGL builds.
            if (Application.isMobilePlatform || Application.platform == RuntimePlatform.WebGLPlayer)
            {
                Camera.hdr = false;
            }
        }
        private void Start()
        {
            ReinitializeResolution();
            ReinitializeImageEffects();
        }

        public void ReinitializeResolution()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                // Android is held at 1280x720, keeping the current fullscreen state.
                Screen.SetResolution(1280, 720, Screen.fullScreen);
            }
        }
        /// <summary>
        /// Applies each Settings.Values flag to the matching effect cached in Awake; an effect
        /// missing from the object is skipped.
        /// </summary>
        public void ReinitializeImageEffects()
        {
            if (antialiasing)
            {
                antialiasing.enabled = Settings.Values.Antialiasing;
            }
            if (ambientOcclusion)
            {
                ambientOcclusion.enabled = Settings.Values.AmbientOcclusion;
            }
            if (depthOfField)
            {
                depthOfField.enabled = Settings.Values.DepthOfField;
            }
            if (motionBlur)
            {
                motionBlur.enabled = Settings.Values.MotionBlur;
            }
            if (tonemapping)
            {
                tonemapping.enabled = Settings.Values.Tonemapping;
            }
        }
        private void Update()
        {
            if (UICamera && Input.GetKeyDown(KeyCode.Q))
            {
                UICamera.enabled = !UICamera.enabled;
            }

            // Desired Fov
            desiredFov = DefaultFov;
            if (PlayerCar.Instance && !PlayerCar.Instance.Exploding && !PlayerCar.Instance.Exploded)
            {
                var maxSpeed = PlayerCar.Instance.CarController.maxspeed;
                // Fov rises only over the top 20% of max speed. With maxspeed 100, speed 80 gives
                // factor 0 (MinFov), 90 gives 0.5, and 100 or more clamps to 1 (MaxFov).
                // DefaultFov applies with no car or an exploding or exploded one.
                var factor = (PlayerCar.Instance.CarController.speed - maxSpeed * 0.8f) / (maxSpeed * 0.2f);
                factor = Mathf.Clamp01(factor);
                desiredFov = Mathf.Lerp(MinFov, MaxFov, factor);
            }

            // Closes a 2*deltaTime fraction of the gap each frame, about 3% at 60 fps.
            Camera.fieldOfView = Mathf.Lerp(Camera.fieldOfView, desiredFov, 2.0f * Time.deltaTime);
        }
        private void FixedUpdate()
        {
            foreach (var rigidbody in zoneRigidbodies)
            {
                // Moves every child rigidbody to the camera's position during the physics step,
                // using MovePosition.
                rigidbody.MovePosition(transform.position);
            } 
        }
        private void LateUpdate()
        {
            var moveInterpolation = !Position ? DefaultMoveInterpolation : Position.MoveInterpolation;
            var lookInterpolation = !Position ? DefaultLookInterpolation : Position.LookInterpolation;
            // The intro path needs an intro with a live waypoint and the menu on IntroScreen. Only
            // on that path does the intro's easing replace the preset's.
            if (Intro && Intro.CurrentWaypoint && GameMenu.Instance.CurrentScreen is IntroScreen)
            {
                moveInterpolation = Intro.MoveInterpolation;
                lookInterpolation = Intro.LookInterpolation;
                UpdateIntroDesired();
            }
            else
            {
                UpdateGameDesired();
            }

            // The interpolation value is the fraction of the gap left after one second, so easing
            // doesn't depend on frame rate. With 0.01 at 60 fps, 0.01^(1/60) ≈ 0.926, so each
            // frame closes about 7.4%. A value of 0 snaps at once, and a value of 1 never moves.
            transform.position = Vector3.Lerp(transform.position, desiredPosition, 1.0f - Mathf.Pow(moveInterpolation, Time.deltaTime));
            transform.rotation = Quaternion.Slerp(transform.rotation, desiredRotation, 1.0f - Mathf.Pow(lookInterpolation, Time.deltaTime));

            if (depthOfField)
            {
                // Focus is cleared every frame and then bound to the car if one exists; with no
                // car a fixed focus plane of 50 is used.
                depthOfField.focus.transform = null;
                if (PlayerCar.Instance)
                {
                    depthOfField.focus.transform = PlayerCar.Instance.transform;
                }
                else
                {
                    depthOfField.focus.focusPlane = 50.0f;
                }
            }
        }

        private void UpdateIntroDesired()
        {
            if (Intro && Intro.CurrentWaypoint)
            {
                desiredPosition = Intro.CurrentWaypoint.transform.position;
                desiredRotation = Intro.CurrentWaypoint.transform.rotation;
            }
            else
            {
                // FinishIntro changes the screen only while IntroScreen is up.
                FinishIntro();
            }
        }
        private void UpdateGameDesired()
        {
            // With a car and a preset, the pose follows the car. With only a preset, the pose is
            // that preset's transform. With neither, the camera holds where it is.
            if (PlayerCar.Instance && Position)
            {
                lastTargetPosition = PlayerCar.Instance.CarController.chassis.transform.position;
                lastTargetForward = PlayerCar.Instance.CarController.chassis.transform.forward;
                lastTargetRight = PlayerCar.Instance.CarController.chassis.transform.right;
                lastTargetUp = PlayerCar.Instance.CarController.chassis.transform.up;
                lastTargetVelocity = PlayerCar.Instance.Rigidbody.velocity;

                // Compute Position
                if (Position.FixedPosition)
                {
                    desiredPosition = Position.transform.position;
                }
                else if (PlayerCar.Instance.Zones && PlayerCar.Instance.Zones.InZone(LevelZone.ZoneType.Camera))
                {
                    desiredPosition = lastTargetPosition + Position.AbsoluteOffset;
                    desiredPosition += lastTargetRight * Position.RelativeOffset.x;
                    desiredPosition += lastTargetUp * Position.RelativeOffset.y;
                    desiredPosition += lastTargetForward * Position.RelativeOffset.z;
                }

                // Compute Rotation
                if (Position.FixedRotation)
                {
                    desiredRotation = Position.transform.rotation;
                }
                else
                {

                    // Compute Direction
                    var direction = (desiredPosition - lastTargetPosition).normalized;

                    // Cast Ray
                    RaycastHit hitInfo;
                    var distance = Vector3.Distance(desiredPosition, lastTargetPosition);
                    if (Physics.Raycast(new Ray(lastTargetPosition, direction), out hitInfo, distance, Position.OcculdingLayers))
                    {
                        // Hits within 2 units of the car are ignored. A farther hit pulls the
                        // camera to 1 unit short of it, so a hit at 10 places the camera at 9.
                        if (hitInfo.distance > 2.0f)
                        {
                            desiredPosition = lastTargetPosition + direction * (hitInfo.distance - 1.0f);
                        }
                    }

                    // Compute LookAt
                    var lookAt = lastTargetPosition + lastTargetVelocity.normalized * Mathf.Min(lastTargetVelocity.magnitude * Position.VelocityLookAtOffsetStrength, Position.VelocityMaxLookAtOffset);
                    if (PlayerCar.Instance.Zones && PlayerCar.Instance.Zones.InZone(LevelZone.ZoneType.Camera))
                    {
                        lookAt += lastTargetRight * Position.RelativeLookAtOffset.x;
                        lookAt += lastTargetUp * Position.RelativeLookAtOffset.y;
                        lookAt += lastTargetForward * Position.RelativeLookAtOffset.z;
                    }

                    var desiredDirection = lookAt - desiredPosition;
                    // LookRotation needs a nonzero direction, so the current forward is kept when
                    // the look-at point sits on the camera target.
                    if (Mathf.Approximately(desiredDirection.sqrMagnitude, 0f))
                    {
                        desiredDirection = transform.forward;
                    }
                    var desiredUp = Position.UseWorldUp ? Vector3.up : lastTargetUp;
                    desiredRotation = Quaternion.LookRotation(desiredDirection, desiredUp);
                }

            }
            else if (Position)
            {
                desiredPosition = Position.transform.position;
                desiredRotation = Position.transform.rotation;
            }
            else
            {
                desiredPosition = transform.position;
                desiredRotation = transform.rotation;
            }
        }

        /// <summary>
        /// Waiting for the end of the frame lets the snap override whatever LateUpdate eased to in
        /// this frame, using the last computed desired pose.
        /// </summary>
        private IEnumerator TeleportToDesired()
        {
            yield return new WaitForEndOfFrame();
            transform.position = desiredPosition;
            transform.rotation = desiredRotation;
        }
        public void TeleportToGame()
        {
            UpdateGameDesired();
            StartCoroutine(TeleportToDesired());
        }
        public void TeleportToIntro()
        {
            UpdateIntroDesired();
            StartCoroutine(TeleportToDesired());
        }
        public void FinishIntro()
        {
            if (GameMenu.Instance.CurrentScreen is IntroScreen)
            {
                GameMenu.Instance.ChangeScreen<GameScreen>(true);
            }
        }

        public void ChangePosition()
        {
            // Cycles through the presets in Index order and wraps: with three presets, index 2
            // gives (2 + 1) % 3 = 0. A null or unlisted Position gives -1 and starts at 0. At
            // least one registered preset is expected, since Count is the divisor. Fixed presets
            // are snapped to rather than eased.
            var index = Positions.IndexOf(Position);
            index = (index + 1) % Positions.Count;
            Position = Positions[index];

            if (Position.FixedPosition)
            {
                TeleportToGame();
            }
        }
        public void ChangePosition(string name)
        {
            // Names are matched case-insensitively with the invariant culture, and the first match
            // wins; with no match the preset stays unchanged.
            var position = Positions.Find(p => {
                return p.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase);
            });
            if (!position)
            {
                return;
            }
            Position = position;
        }
        public void ChangePosition(CameraPosition.CameraPositionGroup group, bool random = false)
        {
            var candidates = Positions.FindAll(p => {
                return p.Group == group;
            });
            if (candidates.Count > 0)
            {
                // Without random, the first match in Index order is taken. Range's exclusive upper
                // bound lets any candidate be chosen. With no candidates, Position is left
                // unchanged.
                Position = candidates[!random ? 0 : UnityEngine.Random.Range(0, candidates.Count)];
            }
        }
    }
}
