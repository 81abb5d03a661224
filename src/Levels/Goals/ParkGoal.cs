/*
 * A parking goal: the player car must stay inside this trigger below SpeedLimit for longer than
 * ParkDuration while live pedestrians are within PedestrianRange. Trigger callbacks track whether
 * the player is inside and switch to the goal camera when the car is slow. Check, which the base
 * Update calls every frame, accumulates parked time, rescans pedestrians and decides success or
 * failure. On success, each waiting pedestrian yields a coin and a line.
 */
using Crossing.AudioSystem;
using Crossing.Cameras;
using Crossing.Effects;
using Crossing.Levels.Pedestrians;
using Crossing.Levels.Traffic;
using FullInspector;
using FullSerializer;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Crossing.Levels.Goals
{
    public class ParkGoal : Goal
    {
        [Header("Park")]
        public float ParkDuration;
        public float SpeedLimit;
        public float PedestrianRange;
        public LayerMask PedestrianMask;

        [Header("Park Dialog")]
        public string DeliveringLine;
        public string[] PedestrianCompleteLines = new string[0];

        [Header("Park Debug")]
        public bool PlayerIsParking;
        public float PlayerParkDuration;

        PlayerCar player;
        /// <summary>
        /// Seconds in a row with no live pedestrian in range; reset to 0 as soon as one is found.
        /// </summary>
        float withoutPedestriansTime;
        List<Pedestrian> pedestrians = new List<Pedestrian>();
        /// <summary>
        /// Dead pedestrians already handled, so each death triggers the time effect at most once.
        /// </summary>
        List<Pedestrian> deadPedestrians = new List<Pedestrian>();

        public override void Check()
        {
            base.Check();

            // The base check may already have failed the goal; the object is only destroyed at the
            // end of the frame, so the rest is skipped here.
            if (Failed)
            {
                return;
            }

            // Squared speed is compared with SpeedLimit squared, so SpeedLimit 2 accepts speeds
            // under 2 (squared under 4); a single fast frame resets the parked time.
            if (PlayerIsParking && player)
            {
                // Check playercar speed
                if (Mathf.Abs(player.Rigidbody.velocity.sqrMagnitude) < SpeedLimit*SpeedLimit)
                {
                    PlayerParkDuration += Time.deltaTime;
                }
                else
                {
                    PlayerParkDuration = 0;
                }
            }

            if (goalText)
            {
                if (PlayerParkDuration > 0)
                {
                    goalText.SetLine(DeliveringLine);
                }
                else
                {
                    goalText.SetLine(TitleLine);
                }
            }            

            // Check surrounding pedestrians
            pedestrians.Clear();
            Collider[] colliders = Physics.OverlapSphere(transform.position, PedestrianRange, PedestrianMask);
            foreach(Collider c in colliders)
            {
                Pedestrian pedestrian = c.GetComponentInParent<Pedestrian>();

                if (pedestrian && !pedestrian.Dead)
                {
                    // A pedestrian can own several colliders, so duplicates are skipped;
                    // pedestrians sitting in a car do not count.
                    if (!pedestrians.Contains(pedestrian) && !(pedestrian.CurrentCar))
                    {
                        pedestrians.Add(pedestrian);
                    }
                }

                if (PlayerCar.Instance && !PlayerCar.Instance.Exploded && !PlayerCar.Instance.Exploding && pedestrian && pedestrian.Dead && !deadPedestrians.Contains(pedestrian))
                {
                    deadPedestrians.Add(pedestrian);
                    float distSqr = Vector3.SqrMagnitude(pedestrian.transform.position - PlayerCar.Instance.transform.position);
                    // The distance is measured to the player car, not to the goal, against the
                    // same PedestrianRange.
                    if (distSqr < PedestrianRange * PedestrianRange)
                    {
                        TimeManager.Instance.Set(0.2f, UnityEngine.Random.Range(2f, 3f));
                    }
                }
            }

            // Did player leave pedestrian ranges?
            if (pedestrians.Count <= 0)
            {
                withoutPedestriansTime += Time.deltaTime;
            }
            else
            {
                withoutPedestriansTime = 0f;
            }

            // Fails after more than one second without pedestrians, even if the player never
            // arrived; the camera returns to the normal view first.
            if (withoutPedestriansTime > 1)
            {
                CrossingCamera.Instance.ChangePosition(CameraPosition.CameraPositionGroup.CarIngame, false);
                Fail();
            }

            // Check time
            if (PlayerParkDuration > ParkDuration)
            {
                // Success pays one coin per pedestrian currently in range on top of the goal's own
                // Coins; PedestrianCompleteLines must be non-empty whenever a pedestrian is
                // present.
                CrossingCamera.Instance.ChangePosition(CameraPosition.CameraPositionGroup.CarIngame, false);

                LevelScore.Instance.AddCoin(pedestrians.Count);

                pedestrians.ForEach(p =>
                    {
                        string line = PedestrianCompleteLines[UnityEngine.Random.Range(0, PedestrianCompleteLines.Length)];
                        p.Speak(line, 0.5f, true);
                        EffectsFactory.SpawnPickupCoin(p.Head.position + CompletedEffectOffset, default(Quaternion));                                                
                    }
                );

                // Complete does nothing if Fail already ran earlier in this Check.
                Complete();
            }
        }

        private void OnTriggerEnter(Collider collider)
        {
            PlayerCar playerCar = collider.GetComponentInParent<PlayerCar>();
            // Exploded or exploding player cars are ignored by all three trigger handlers.
            if (!playerCar || playerCar.Exploded || playerCar.Exploding)
            {
                return;
            }
            player = playerCar;
            PlayerIsParking = true;
        }

        private void OnTriggerStay(Collider collider)
        {            
            PlayerCar playerCar = collider.GetComponentInParent<PlayerCar>();
            if (!playerCar || playerCar.Exploded || playerCar.Exploding)
            {
                return;
            }

            // The group check avoids re-requesting the goal camera on every physics step while the
            // car sits still.
            if (Mathf.Abs(playerCar.Rigidbody.velocity.sqrMagnitude) < SpeedLimit*SpeedLimit && CrossingCamera.Instance.Position.Group != CameraPosition.CameraPositionGroup.CarGoal)
            {
                CrossingCamera.Instance.ChangePosition(CameraPosition.CameraPositionGroup.CarGoal, true);
            }
        }

        private void OnTriggerExit(Collider collider)
        {
            PlayerCar playerCar = collider.GetComponentInParent<PlayerCar>();
            if (!playerCar || playerCar.Exploded || playerCar.Exploding)
            {
                return;
            }
            // Leaving the trigger clears the parked time, so parking has to start over.
            player = null;
            PlayerIsParking = false;
            PlayerParkDuration = 0;
            CrossingCamera.Instance.ChangePosition(CameraPosition.CameraPositionGroup.CarIngame, false);
        }

        private void OnDestroy()
        {
            if (goalText)
            {
                // Removes the floating title text created in the base Start.
                goalText.Destroy();
            }
        }
    }
}
