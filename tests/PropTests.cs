/*
 * Physics tests for breakable props, traffic lights, exploding walls, litter, score actors and the
 * car abilities Bouncy, Fire and Shockwave. Spawn builds a unit-box rigidbody inside Host.Build so
 * that each helper's setup runs before the component wakes. Throw, Actor and MakeProp add their
 * own settings on top of Spawn. AddAbility changes the player car prefab, so it has to run before
 * StartRun. Each test then advances simulated time and checks sounds, instantiated clones, level
 * stats, wanted level, score events or velocities.
 */
using System;
using System.Linq;
using Crossing.Interface;
using Crossing.Levels;
using Crossing.Levels.Pedestrians;
using Crossing.Levels.Props;
using Crossing.Levels.Setup;
using Crossing.Levels.Traffic;
using Crossing.Levels.Traffic.Abilities;
using Example;
using UnityEngine;
using Xunit;

namespace Crossing.Tests;

public class PropTests : GameTest
{
    private static PlayerCar Car => PlayerCar.Instance;

    /// <summary>
    /// The offset is taken from the car's current position: z is ahead, x is to the side, and the
    /// height stays the same.
    /// </summary>
    private static Vector3 Ahead(float z, float x = 0) => Car.transform.position + new Vector3(x, 0, z);

    /// <summary>
    /// Instantiated copies carry Unity's "(Clone)" suffix. FindObjectsOfType by default returns
    /// only active objects.
    /// </summary>
    private static GameObject[] Clones(string name) => UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.name == name + "(Clone)").ToArray();

    // A body with a unit box and the component T, set up before it wakes.
    private static T Spawn<T>(Vector3 at, Action<T> setup = null, float mass = 10, int layer = 0) where T : Component
    {
        T c = null;
        Host.Build(() =>
        {
            var go = GameScenes.Make(typeof(T).Name, null, at);
            go.layer = layer;
            go.AddComponent<Rigidbody>().mass = mass;
            GameScenes.Box(go, Vector3.one);
            // An existing component is reused, so Spawn<Rigidbody> returns the body added just
            // above instead of adding a second one.
            c = go.GetComponent<T>() ?? go.AddComponent<T>();
            setup?.Invoke(c);
        });
        return c;
    }

    /// <summary>
    /// A 1 kg body whose velocity is set before it wakes, so it starts moving on the first physics
    /// step.
    /// </summary>
    private static Rigidbody Throw(Vector3 at, Vector3 velocity, int layer = 0) => Spawn<Rigidbody>(at, b => b.velocity = velocity, 1, layer);

    /// <summary>
    /// Score settings shared by the actor tests: hit 30, break 80 and assist 10, scoring on every
    /// layer, a minimum hit speed of 1 and a one-second grace time before a report.
    /// </summary>
    private static ScoreEventActor Actor(Vector3 at, string name, bool important = false, float mass = 1) => Spawn<ScoreEventActor>(at, a =>
    {
        a.Name = name;
        a.Important = important;
        a.AssistScore = 10;
        a.HitScore = 30;
        a.HitScoreText = "Hit";
        a.BreakScore = 80;
        a.BreakScoreText = "Break";
        a.ScoreLayers = -1;
        a.MinHitScoreVelocity = 1;
        a.ScoreGraceTime = 1;
    }, mass);

    private static void AddAbility<T>(Action<T> setup) where T : Ability
    {
        // The ability goes onto the first player car prefab, so the car spawned by a later
        // StartRun carries it with a one-second cooldown.
        var ability = PartRepository.Instance.PlayerCars[0].gameObject.AddComponent<T>();
        ability.Cooldown = 1;
        setup(ability);
    }

    /// <summary>
    /// The fixed joint, with a break force of 1500, holds the prop until a hard enough hit. A break
    /// raises the wanted level to 2 and spawns the Debris prefab.
    /// </summary>
    private static Prop MakeProp(Vector3 at) => Spawn<Prop>(at, p =>
    {
        p.gameObject.AddComponent<FixedJoint>().breakForce = 1500;
        p.gameObject.AddComponent<AudioSource>();
        p.HitLayers = -1;
        p.DisappearTime = 1;
        p.WantedLevelOnBreak = 2;
        p.HitSounds = new[] { new AudioClip() };
        p.BreakSounds = new[] { new AudioClip() };
        p.BreakEffectPrefabs = new[] { GameScenes.Make("Debris", Host.Prefabs) };
    });

    /// <summary>
    /// Letters for the lit lamps, or an empty string when all are dark.
    /// </summary>
    private static string Lamps(TrafficLight l) => (l.RedLight.enabled ? "R" : "") + (l.YellowLight.enabled ? "Y" : "") + (l.GreenLight.enabled ? "G" : "");

    [Fact]
    public void PropGivesHitAndBreakFeedbackCountsRaisesWantedAndLetsThePlayerThrough()
    {
        StartRun();
        var prop = MakeProp(Ahead(2.6f));
        AudioClip hit = prop.HitSounds[0], smash = prop.BreakSounds[0];
        var played = prop.GetComponent<AudioSource>().Played;
        // The prop is given time to settle before the car touches it.
        Host.Run(0.6f);

        // At speed 1 the car only dents the prop: one hit sound, one Hit clone, one damaged prop,
        // no break and no wanted level.
        Car.Rigidbody.velocity = Vector3.forward;
        Host.Run(0.5f);
        Assert.Equal(new[] { hit }, played);
        Assert.Single(Clones("Hit"));
        Assert.Equal(1, LevelStats.Instance.PropsDamaged);
        Assert.Equal(0, LevelStats.Instance.PropsBroken);
        Assert.Equal(0, PoliceController.Instance.WantedLevel);

        // At speed 5 the joint gives way: the break sound follows the hit, debris appears, one
        // prop counts as broken and the wanted level becomes 2.
        Car.Rigidbody.velocity = Vector3.forward * 5;
        Host.Run(0.3f);
        Assert.Equal(new[] { hit, smash }, played);
        Assert.Single(Clones("Debris"));
        Assert.Equal(1, LevelStats.Instance.PropsBroken);
        Assert.Equal(2, PoliceController.Instance.WantedLevel);

        // Past DisappearTime the faster car drives through the loose prop instead of pushing it.
        Host.Run(0.5f);
        Car.Rigidbody.velocity = Vector3.forward * 10;
        Host.Run(1f);
        Assert.True(Car.transform.position.z > prop.transform.position.z);
    }

    [Fact]
    public void PropIsQuietWhileSettlingAndGivesOneSoundAndEffectForASmash()
    {
        StartRun();
        // The prop stands 10 units to the side, away from the car.
        var prop = MakeProp(Ahead(0, 10));
        var played = prop.GetComponent<AudioSource>().Played;
        var at = prop.transform.position;
        // A slow body arrives while the prop is still settling. The damage is counted, but no
        // sound or Hit effect plays.
        Throw(at + Vector3.forward * 1.1f, -Vector3.forward);
        Host.Run(0.6f);
        Assert.Empty(played);
        Assert.Empty(Clones("Hit"));
        Assert.Equal(1, LevelStats.Instance.PropsDamaged);

        // Two bodies break it in one step: the first hit's sound drowns the others.
        Throw(at + Vector3.right * 1.1f, Vector3.right * -50);
        Throw(at + Vector3.right * -1.1f, Vector3.right * 50);
        Host.Run(0.1f);
        Assert.Equal(prop.HitSounds, played);
        Assert.Single(Clones("Hit"));
        // The damage count goes from 1 to 3, one for each body.
        Assert.Equal(3, LevelStats.Instance.PropsDamaged);
    }

    [Fact]
    public void TrafficLightCyclesUntilKnockedDownMidCycleThenStaysDark()
    {
        StartRun();
        // With a 0.5 s delay and one-second phases, samples at 0.25 s and then every second read
        // red, red, red and yellow, green, yellow, red.
        var light = Spawn<TrafficLight>(Ahead(0, 10), l =>
        {
            l.RedLight = GameScenes.Add<MeshRenderer>("Red", l.transform);
            l.YellowLight = GameScenes.Add<MeshRenderer>("Yellow", l.transform);
            l.GreenLight = GameScenes.Add<MeshRenderer>("Green", l.transform);
            l.Delay = 0.5f;
            l.RedDuration = l.YellowDownDuration = l.GreenDuration = l.YellowUpDuration = 1;
            // The joint breaks at a force of 100. The 5 m/s throw after the sixth sample knocks
            // the light down, and the last three samples are dark.
            l.gameObject.AddComponent<ConfigurableJoint>().breakForce = 100;
        });
        var seen = "";
        Host.Run(0.25f);
        for (int i = 0; i < 9; i++)
        {
            seen += Lamps(light) + ",";
            if (i == 5)
            {
                Throw(light.transform.position + Vector3.right * -1.1f, Vector3.right * 5);
            }
            Host.Run(1);
        }
        Assert.Equal("R,R,RY,G,Y,R,,,,", seen);
    }

    [Fact]
    public void WallBlowsUpItsDelayAfterEachLevelStart()
    {
        ExplodingWall wall = null;
        Host.RegisterScene(GameScenes.CityScene, () =>
        {
            GameScenes.BuildCity();
            // The wall is spawned by the scene builder, so each load rebuilds it and the captured
            // variable then points at the new wall.
            wall = Spawn<ExplodingWall>(new Vector3(5, 0, 5), w =>
            {
                w.Undamaged = GameScenes.Make("Intact", w.transform);
                w.Damaged = GameScenes.Make("Ruin", w.transform);
                w.Delay = 1;
                w.ExplosionRadius = 10;
                w.ExplosionDamage = 50;
                w.ExplosionLayers = -1;
            });
        });
        StartRun();
        Assert.True(wall.Undamaged.activeSelf && !wall.Damaged.activeSelf);
        Host.Run(0.6f);
        Assert.True(wall.Damaged.activeSelf && !wall.Undamaged.activeSelf);
        // The explosion lowers the car's health to 75.
        Assert.Equal(75, Car.Health, 1);

        // Retry plays the intro first: the wall waits for the level state.
        Tap(KeyCode.Escape);
        Host.Click(Find<PauseScreen>().RetryButton);
        Host.Run(1.5f);
        Assert.True(wall.Undamaged.activeSelf);
        Host.Run(2.5f);
        Assert.True(wall.Damaged.activeSelf);
    }

    [Fact]
    public void LitterFliesFromWhatEntersOnItsTriggerLayers()
    {
        StartRun();
        // The two pieces of litter sit side by side 4 units ahead. A mask of 1 covers only layer 0
        // and 1 << 8 covers only layer 8; only the first piece is expected to fly when the car
        // drives over them.
        Litter Litter(float x, int layers) => Spawn<Litter>(Ahead(4, x), l =>
        {
            l.GetComponent<BoxCollider>().isTrigger = true;
            l.TriggerLayers = layers;
            l.Force = 500;
        });
        Litter hit = Litter(-0.6f, 1), other = Litter(0.6f, 1 << 8);
        Host.Press(KeyCode.W);
        Host.Run(1.5f);
        Assert.True(hit.GetComponent<Rigidbody>().velocity.z > 0.1f);
        Assert.True(hit.GetComponent<Rigidbody>().velocity.y > 0.1f);
        Assert.Equal(Vector3.zero, other.GetComponent<Rigidbody>().velocity);
    }

    [Fact]
    public void CarKnockingAPropOverReportsTheBreakScoreOnceAfterTheGraceTime()
    {
        StartRun();
        // The bin is 2.6 units ahead, and its joint breaks at a force of 100. Nothing is reported
        // right after the push, because the grace time is still running.
        var actor = Actor(Ahead(2.6f), "Bin");
        actor.gameObject.AddComponent<FixedJoint>().breakForce = 100;
        Host.Press(KeyCode.W);
        Host.Run(0.5f);
        Host.Release(KeyCode.W);
        Assert.Empty(LevelScore.Instance.Events);
        Host.Run(2);
        var e = Assert.Single(LevelScore.Instance.Events);
        // One Break event worth 80 is reported, with the car as the 10-point assist, for a total
        // of 90.
        Assert.Equal(("Break", 80, "Taxi", 10), (e.Text, e.Score, e.AssistText, e.AssistScore));
        Assert.Equal(90, LevelScore.Instance.Score);
    }

    [Fact]
    public void BreakAfterTheHitWasReportedIsReportedInTurn()
    {
        StartRun();
        var actor = Actor(Ahead(2.6f), "Bin");
        // The new joint keeps Unity's default infinite break force, so the first push only counts
        // as a hit. Lowering the force to 1 afterwards lets the thrown body break it.
        var joint = actor.gameObject.AddComponent<FixedJoint>();
        Host.Press(KeyCode.W);
        Host.Run(0.5f);
        Host.Release(KeyCode.W);
        Host.Run(2);
        joint.breakForce = 1;
        Throw(actor.transform.position + new Vector3(3, 0, 0), new Vector3(-10, 0, 0));
        Host.Run(2);
        Assert.Equal(new[] { "Hit", "Break" }, LevelScore.Instance.Events.Select(e => e.Text));
    }

    [Fact]
    public void ChainSpreadsOnlyFromImportantFastStrikers()
    {
        StartRun();
        // The three rows sit at z 0, 10 and 20 so they cannot touch each other. Neighbours 1.2
        // apart leave a 0.2 gap between their unit boxes. The slow striker moves at 0.5, below the
        // minimum hit speed of 1.
        var a = Actor(new Vector3(20, 0, 0), "A", true, 10);
        Actor(new Vector3(21.2f, 0, 0), "B");
        Actor(new Vector3(23, 0, 0), "C");
        var plain = Actor(new Vector3(20, 0, 10), "Plain", false, 10);
        Actor(new Vector3(21.2f, 0, 10), "Missed");
        var slow = Actor(new Vector3(20, 0, 20), "Slow", true, 10);
        Actor(new Vector3(21.2f, 0, 20), "Still");
        a.GetComponent<Rigidbody>().velocity = plain.GetComponent<Rigidbody>().velocity = Vector3.right * 4;
        slow.GetComponent<Rigidbody>().velocity = Vector3.right * 0.5f;
        Host.Run(3);
        // A passes importance to B and B to C; the plain and the slow strikers pass on nothing.
        Assert.Equal(new[] { "Hit A", "Hit B" }, LevelScore.Instance.Events.Select(e => e.Text + " " + e.AssistText).OrderBy(t => t));
    }

    [Fact]
    public void BouncyWorksOnSpaceAfterItsCooldownOnlyAndNotOnceExploded()
    {
        StartRun();
        Func<float> bounce = () => Car.Rigidbody.velocity.y;
        // A Space tap 1.4 s into the run does nothing; one at 1.5 s gives an upward speed of 5.
        Host.Run(1.4f);
        Host.Tap(KeyCode.Space);
        Assert.Equal(0, bounce());
        Host.Run(0.1f);
        Host.Tap(KeyCode.Space);
        Assert.Equal(5, bounce(), 3);
        Car.Rigidbody.velocity = Vector3.zero;
        Host.Run(2.1f);
        // After 100 damage, Space no longer bounces the car.
        Car.Damage(100);
        Host.Tap(KeyCode.Space);
        Assert.Equal(0, bounce());
    }

    [Fact]
    public void FireShootsWhileHeldOncePerCooldown()
    {
        AddAbility<Fire>(f =>
        {
            // Fire is held for 2.2 s with a one-second cooldown, and the test expects two shells,
            // two muzzle flashes and the first shell at z 3.
            f.Barrel = f.transform;
            f.BarrelLength = 2;
            f.Projectile = GameScenes.Make("Shell", Host.Prefabs);
        });
        StartRun();
        ControlButton.Fire = true;
        Host.Run(2.2f);
        Assert.Equal(2, Clones("Shell").Length);
        Assert.Equal(2, Clones("MuzzleFlash").Length);
        Assert.Equal(3, Clones("Shell")[0].transform.position.z, 3);
        // With no cooldown it fires again at once.
        Car.GetComponent<Fire>().Cooldown = 0;
        Host.Run(1.2f);
        Assert.True(Clones("Shell").Length > 4);
    }

    [Fact]
    public void ShockwaveHitsOnlyItsForceLayersAndSparesItsCar()
    {
        var prefab = PartRepository.Instance.PlayerCars[0];
        prefab.gameObject.layer = 9;
        // Bouncy is removed from the prefab so a bounce from the Space tap cannot give the car
        // velocity and spoil the still-car check.
        UnityEngine.Object.DestroyImmediate(prefab.GetComponent<Bouncy>());
        AddAbility<Shockwave>(s =>
        {
            // Layer 9 is both the car's layer and the force layer, yet the car must stay still.
            // The body and walker on layer 9 are pushed or killed, while those on layer 8 are left
            // alone.
            s.ForceLayers = 1 << 9;
            s.ForceRadius = 10;
            s.ForceMultiplier = 10;
            s.Lines = new string[0];
        });
        StartRun();
        var near = Throw(Ahead(0, 4), Vector3.zero, 9);
        var other = Throw(Ahead(0, -4), Vector3.zero, 8);
        var walker = Spawn<Pedestrian>(Ahead(4), null, 1, 9);
        var bystander = Spawn<Pedestrian>(Ahead(-4), null, 1, 8);
        Host.Run(1);
        Host.Tap(KeyCode.Space);
        Host.Run(0.1f);
        Assert.True(near.velocity.x > 0);
        Assert.Equal(Vector3.zero, other.velocity);
        Assert.Equal(Vector3.zero, Car.Rigidbody.velocity);
        Assert.True(walker.Dead);
        Assert.False(bystander.Dead);
    }
}
