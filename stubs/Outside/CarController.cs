// Stand-in for the vehicle controller package: drives the car's Rigidbody plainly from its inputs.
using UnityEngine;

namespace Vehicles
{
    /// <summary>Accelerates along forward up to maxspeed, brakes, and steers in proportion to speed.</summary>
    public class CarController : MonoBehaviour
    {
        public float maxspeed = 30f;
        private const float Acceleration = 10f, Braking = 20f, TurnRate = 90f;
        public GameObject chassis;
        public float steer;
        public float throttle;
        public float brake;
        public bool handbrake;
        private Rigidbody body;

        private Rigidbody Body { get { return body ? body : (body = GetComponentInChildren<Rigidbody>()); } }

        public float speed { get { return Body ? Body.velocity.magnitude : 0f; } }

        private void Awake()
        {
            if (!chassis) chassis = gameObject;
        }

        private void FixedUpdate()
        {
            var rb = Body;
            if (!rb) return;
            float dt = Time.fixedDeltaTime;
            var forward = transform.forward;
            float along = Vector3.Dot(rb.velocity, forward);
            var side = rb.velocity - forward * along;
            if (throttle > 0f && along < maxspeed) along = Mathf.Min(maxspeed, along + Mathf.Clamp01(throttle) * Acceleration * dt);
            float slow = (Mathf.Clamp01(brake) + (handbrake ? 2f : 0f)) * Braking * dt;
            along = along > 0f ? Mathf.Max(0f, along - slow) : Mathf.Min(0f, along + slow);
            if (maxspeed > 0f) transform.rotation = Quaternion.AngleAxis(Mathf.Clamp(steer, -1f, 1f) * TurnRate * dt * along / maxspeed, transform.up) * transform.rotation;
            rb.velocity = transform.forward * along + side;
        }
    }
}
