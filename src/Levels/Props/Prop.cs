/*
 * Breakable prop that reacts to collisions and joint breaks. Hits spawn a rate-limited hit effect
 * and a random hit sound. A joint break spawns a break effect, plays a break sound and raises the
 * police wanted level. Both paths report to level stats. Once DisappearTime has passed after the
 * first hit from HitLayers, Update makes the prop's colliders ignore the player car's colliders,
 * so the prop no longer blocks it.
 */
using Crossing.Effects;
using Crossing.Levels.Traffic;
using UnityEngine;

namespace Crossing.Levels.Props
{
	public class Prop : MonoBehaviour
	{
		[Header("Setup")]
		public string Name;
		public float WantedLevelOnBreak;
		public float DisappearTime;
		public LayerMask HitLayers;

		[Header("Effects")]
		public GameObject[] BreakEffectPrefabs;
		public Vector3 BreakEffectDirection;

		[Header("Sounds")]
		public AudioClip[] HitSounds;
		public AudioClip[] BreakSounds;

		private AudioSource audio;

		private float lifeTime;
		private bool disappeared;

		/// <summary>
		/// These start at float.MinValue so that the first hit effect and the first sound always
		/// pass their time gaps.
		/// </summary>
		private float lastAudioPlay = float.MinValue;
		private float lastHitTime = float.MinValue;
		/// <summary>
		/// Stays at float.MinValue until the first hit from HitLayers; Update treats any value
		/// above zero as already hit.
		/// </summary>
		private float firstHitTime = float.MinValue;

		protected virtual void Awake()
		{
			this.audio = this.GetComponentInChildren<AudioSource>();
			lifeTime = 0f;
		}

		private void Update()
		{
			lifeTime += Time.deltaTime;

			// Runs once, because disappeared latches true, and a DisappearTime of zero or less
			// turns this off. Example: a first hit at 3 s with a DisappearTime of 2 takes effect
			// once Time.time passes 5 s.
			if (!disappeared && DisappearTime > 0f && firstHitTime > 0 && (Time.time - firstHitTime > DisappearTime))
			{
				disappeared = true;

				if (PlayerCar.Instance)
				{
					var playerColliders = PlayerCar.Instance.GetComponentsInChildren<Collider>();
					var propColliders = this.GetComponentsInChildren<Collider>();

					foreach (var propCollider in propColliders)
					{
						foreach (var playerCollider in playerColliders)
						{
							Physics.IgnoreCollision(propCollider, playerCollider);
						}
					}
				}
			}
		}

		private void OnCollisionEnter(Collision collision)
		{
			if (collision.contacts.Length <= 0)
			{
				return;
			}

			var contact = collision.contacts[0];

			// Contacts in the first half second of the prop's life, such as settling at spawn,
			// give no effects and no first-hit time, though they still count for stats below.
			if (lifeTime > 0.5f)
			{
				if (firstHitTime <= 0 && (HitLayers & (1 << collision.gameObject.layer)) == 1 << collision.gameObject.layer)
				{
					firstHitTime = Time.time;
				}

				// Hit
				if (Time.time - lastHitTime > 0.5f)
				{
					EffectsFactory.SpawnHit(contact.point, Quaternion.LookRotation(contact.normal));
					lastHitTime = Time.time;
				}

				if (this.HitSounds != null && this.HitSounds.Length > 0)
				{
					PlayAudio(HitSounds[Random.Range(0, HitSounds.Length)]);
				}
			}

			// Stats
			if (LevelStats.Instance)
			{
				LevelStats.Instance.AddPropsDamaged(this);
			}
		}

		private void OnJointBreak(float force)
		{
			var rotation = transform.rotation;
			if (this.BreakEffectDirection != Vector3.zero)
			{
				rotation = Quaternion.LookRotation(this.BreakEffectDirection);
			}
			EffectsFactory.SpawnRandom(this.BreakEffectPrefabs, transform.position, rotation);

			if (this.BreakSounds != null && this.BreakSounds.Length > 0)
			{
				PlayAudio(BreakSounds[Random.Range(0, BreakSounds.Length)]);
			}

			// Stats
			if (LevelStats.Instance)
			{
				LevelStats.Instance.AddPropsBroken(this);
			}

			if (PoliceController.Instance)
			{
				PoliceController.Instance.Add(WantedLevelOnBreak);
			}
		}

		private void PlayAudio(AudioClip clip)
		{
			// Drops any clip requested within 0.2 s of the last one played.
			if(lastAudioPlay > Time.time - 0.2f)
			{
				return;
			}
			lastAudioPlay = Time.time;
			if (this.audio)
			{
				this.audio.PlayOneShot(clip);
			}
		}
	}
}
