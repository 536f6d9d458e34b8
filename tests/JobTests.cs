/*
 * Runs the game's scripts through the scene's frame loop and checks positions, spawned objects and
 * printed console lines. The helpers at the end build each case: Make gives an object a position,
 * a tag and a 0.5-radius collider, Add sets a script's serialized fields and brings it into play,
 * and Frames advances the scene in 0.25 s steps. Because the scene is static, the constructor
 * clears what a previous test left and captures the console afresh.
 */
using System;
using System.IO;
using System.Linq;
using Audio;
using Enemies;
using Enemies.Types;
using ScriptableObjects;
using UnityEngine;
using Xunit;

// The stand-in engine's scene is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // The jobs of DESIGN.md, through the real scripts and the stand-in engine's frame loop.
    public class JobTests
    {
        private readonly StringWriter _console = new();
        private readonly GameObject _player = Make("Player", 0, 0, "Player");

        /// <summary>
        /// xUnit makes a new instance for each test, so each starts with its own console capture
        /// and a fresh player at the origin.
        /// </summary>
        public JobTests()
        {
            Scene.End();
            Console.SetOut(_console);
            Scene.Add(_player);
        }

        [Fact]
        public void EnemyWalksTowardsThePlayerWithoutOvershooting()
        {
            // At walk speed 2 a 0.25 s frame moves 0.5; along the 3-4-5 direction that is (0.3,
            // 0.4), so two frames give (0.6, 0.8), and the ten more frames exceed the remaining 4
            // units, with MoveTowards stopping on the target.
            _player.transform.position = new Vector2(3, 4);
            var hugger = Add<Huggers>(0, 0);
            Frames(2);
            AssertAt(hugger, 0.6f, 0.8f);
            Frames(10);
            AssertAt(hugger, 3, 4);
        }

        [Fact]
        public void ChildIsOneAndAHalfTimesFasterInsideTheTruckTrigger()
        {
            _player.transform.position = new Vector2(100, 0);
            var truck = Make("Truck", 0, 0, "IceCreamTruck");
            truck.GetComponent<Collider2D>().radius = 10;
            Scene.Add(truck);
            var child = Add<Child>(0, 0);
            // Trigger messages arrive after FixedUpdate, so speed changes show one frame late:
            // frame 1 moves 0.5, frame 2 moves 0.75 at 1.5 times (1.25), then after the truck
            // leaves frame 3 still moves 0.75 and frame 4 moves 0.5 (2.5).
            Frames(2);
            AssertAt(child, 1.25f, 0);
            truck.transform.position = new Vector2(-100, 0);
            Frames(2);
            AssertAt(child, 2.5f, 0);
        }

        [Fact]
        public void HuggerHugsOnlyWhileThePlayerOverlapsIt()
        {
            // Player at 0 and hugger at 0.5 overlap, as 0.5 is under the two radii of 0.5 added;
            // the count expects one Hugging line for each of the two overlapping frames.
            Add<Huggers>(0.5f, 0, ("walkSpeed", 0f));
            Frames(2);
            _player.transform.position = new Vector2(5, 0);
            Frames(2);
            Assert.Equal(2, Printed("Hugging"));
        }

        [Fact]
        public void TalkerBacksOffThenFiresOnceASecondAndOnlyInRange()
        {
            AddSfx();
            var bullet = new GameObject("Bullet");
            bullet.AddComponent<Bullet>();
            (string, object)[] fields = { ("walkSpeed", 0f), ("attackDistance", 5f), ("backOffDistance", 2f), ("walkBackSpeed", 2f), ("bullet", bullet), ("projectileSpeed", 4f) };
            Add<Talkers>(20, 0, fields);
            var near = Add<Talkers>(0, 0.5f, fields);
            Frames(4);
            AssertAt(near, 0, 2);
            Assert.Empty(All<Bullet>());
            Frames(1);
            AssertAt(Assert.Single(All<Bullet>()), 0, 1);
            // Lines starting "Playing 2" come from entry 2 of AddSfx, clips 2a and 2b; exactly one
            // is expected.
            Assert.Single(_console.ToString().Split(Environment.NewLine), l => l.StartsWith("Playing 2"));
            Frames(1);
            // A bullet moves 4 times 0.25 = 1 unit per frame, so one frame takes it from (0, 1) to
            // (0, 0).
            AssertAt(All<Bullet>()[0], 0, 0);
            Frames(3);
            Assert.Single(All<Bullet>());
            Assert.Equal(9, Printed("Attacking"));
        }

        [Fact]
        public void TruckDropsItsChildrenOnceAndBacksOff()
        {
            var truck = Add<IceCreamTruck>(0, 3, ("walkSpeed", 0f), ("attackDistance", 4f), ("backOffDistance", 1f),
                ("walkBackSpeed", 2f), ("childPrefab", Prefab<Child>()), ("totalChildSpawn", 2));
            Frames(2);
            Assert.Empty(All<Child>());
            Frames(1);
            AssertAt(Assert.Single(All<Child>()), 0, 2);
            // The player at y 2.5 is 0.5 from the truck, inside backOffDistance 1, so the truck is
            // expected to step back walkBackSpeed 2 times 0.25 = 0.5, to y 3.5.
            _player.transform.position = new Vector2(0, 2.5f);
            Frames(1);
            AssertAt(truck, 0, 3.5f);
            Assert.Equal(1, Printed("Back Off"));
            Frames(1);
            AssertAt(All<Child>()[1], 0, 2);
            Frames(8);
            Assert.Equal(2, All<Child>().Length);
        }

        [Fact]
        public void DestroyedParentLeavesItsChild()
        {
            var parent = Add<Parent>(2, 3, ("spawnChild", Prefab<Child>()));
            // Destroy runs OnDestroy at once in this scene, so the child can be checked on the
            // next line, at the parent's position.
            UnityEngine.Object.Destroy(parent.gameObject);
            AssertAt(Assert.Single(All<Child>()), 2, 3);
        }

        [Fact]
        public void FlowerGiverSwingsAcrossThePlayerBelowAlternatingSides()
        {
            var giver = Make("FlowerGiver", 0, 5).AddComponent<FlowerGiver>();
            Scene.Set(giver, ("walkSpeed", 0f));
            var pivot = new GameObject("Pivot").transform;
            pivot.SetParent(giver.transform);
            var hitBox = pivot.gameObject.AddComponent<PolygonCollider2D>();
            hitBox.enabled = false;
            Scene.Add(giver.gameObject);
            var angles = new float[25];
            var swinging = new bool[25];
            for (int i = 0; i < 25; i++)
            {
                Scene.Frame(0.125f);
                angles[i] = MathF.Round(pivot.rotation.eulerAngles.z);
                swinging[i] = hitBox.enabled;
            }
            // With 0.125 s frames the hit box is on for frames 9 to 12 and 21 to 24, 1.5 s apart;
            // the angles step 60 degrees a frame, downward in the first swing and upward, past 360
            // to 30, in the second.
            Assert.Equal(Enumerable.Range(1, 25).Select(f => f is >= 9 and <= 12 or >= 21 and <= 24), swinging);
            Assert.Equal(new[] { 330f, 270, 210, 150 }, angles[9..13]);
            Assert.Equal(new[] { 210f, 270, 330, 30 }, angles[21..25]);
        }

        [Fact]
        public void DestroyedFlowerGiverLeavesItsFlowerOrNothing()
        {
            UnityEngine.Object.Destroy(Add<FlowerGiver>(1, 1).gameObject);
            Assert.Equal(_player, Assert.Single(Scene.Live));
            var giver = Add<FlowerGiver>(2, 3, ("flowerPrefab", Make("Flower", 0, 0, "Flower")));
            UnityEngine.Object.Destroy(giver.gameObject);
            AssertAt(GameObject.FindWithTag("Flower").transform, 2, 3);
        }

        [Fact]
        public void PlaySoundPlaysOneOfThatEntrysClipsAtItsVolume()
        {
            var sfx = AddSfx();
            // Fifty draws make both clips of entry 1 all but certain to appear if the pick is
            // random; 0.5f is formatted by the same interpolation AudioSource.Play uses.
            for (int i = 0; i < 50; i++) sfx.PlaySound(1);
            var played = _console.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries).Distinct().Order();
            Assert.Equal(new[] { $"Playing 1a at volume {0.5f}", $"Playing 1b at volume {0.5f}" }, played);
        }

        private static GameObject Make(string name, float x, float y, string tag = "Untagged")
        {
            var obj = new GameObject(name) { tag = tag };
            obj.transform.position = new Vector2(x, y);
            obj.AddComponent<Collider2D>();
            return obj;
        }

        /// <summary>
        /// The template is never added to the scene, so it gets no messages; only copies made from
        /// it come into play.
        /// </summary>
        private static GameObject Prefab<T>() where T : MonoBehaviour, new() => new GameObject(typeof(T).Name).AddComponent<T>().gameObject;

        // Brings a script into play, with its serialized fields set.
        private static T Add<T>(float x, float y, params (string, object)[] fields) where T : MonoBehaviour, new()
        {
            var script = Make(typeof(T).Name, x, y).AddComponent<T>();
            Scene.Set(script, fields);
            Scene.Add(script.gameObject);
            return script;
        }

        // Entry i has clips "ia" and "ib" at volume (i + 1) / 4.
        private static PlaySfx AddSfx()
        {
            var audioSource = new GameObject("Sfx").AddComponent<AudioSource>();
            var scrubs = Enumerable.Range(0, 3).Select(i => new SoundEffectScrub
            {
                sfxChoice = { volume = (i + 1) / 4f, audioClips = new[] { new AudioClip { name = i + "a" }, new AudioClip { name = i + "b" } } }
            });
            return Add<PlaySfx>(0, 50, ("audioSource", audioSource), ("sfxScrubs", scrubs.ToArray()));
        }

        private static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Scene.Frame(0.25f);
        }

        private static T[] All<T>() where T : Component => Scene.Live.Select(g => g.GetComponent<T>()).Where(c => c != null).ToArray();
        private int Printed(string line) => _console.ToString().Split(Environment.NewLine).Count(l => l == line);

        private static void AssertAt(Component component, float x, float y)
        {
            Assert.Equal(x, component.transform.position.x, 0.001f);
            Assert.Equal(y, component.transform.position.y, 0.001f);
        }
    }
}
