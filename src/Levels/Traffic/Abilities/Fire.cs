/*
 * Ability that spawns Projectile and a muzzle flash at a point BarrelLength behind the barrel,
 * both facing opposite the barrel's forward direction.
 */
using Crossing.Effects;
using FullInspector;
using UnityEngine;

namespace Crossing.Levels.Traffic.Abilities
{
	public class Fire : Ability
	{
		[InspectorCategory("Setup")]
		public Transform Barrel;
		[InspectorCategory("Setup")]
		public float BarrelLength;
		[InspectorCategory("Setup")]
		public GameObject Projectile;

		public override void Power()
		{
			var position = Barrel.position - Barrel.forward * BarrelLength;

			var rotation =  Quaternion.LookRotation(-Barrel.forward);

			EffectsFactory.Spawn(this.Projectile, position, rotation);

			EffectsFactory.SpawnMuzzleFlash(position, rotation);
		}
	}
}
