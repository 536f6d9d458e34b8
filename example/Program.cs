// Plays the scene's part: builds the scene in code, runs the frames while the player walks past
// the enemies, destroys the Parent and the FlowerGiver, ends the scene, and prints what happens.
using System;
using System.Linq;
using Audio;
using Enemies;
using Enemies.Types;
using ScriptableObjects;
using UnityEngine;

// Enemies look this Player tag up in Awake; the loop below moves the player along x from here.
var player = Make("Player", -8, 0, "Player");
var sfx = Make("Sfx", 0, 50).AddComponent<PlaySfx>();
Scene.Set(sfx, ("audioSource", sfx.gameObject.AddComponent<AudioSource>()));
sfx.sfxScrubs = new[] { "hit", "step", "shot" }.Select(n => new SoundEffectScrub
{
    sfxChoice = { volume = 0.8f, audioClips = new[] { new AudioClip { name = n + 1 }, new AudioClip { name = n + 2 } } }
}).ToArray();
// Child and Bullet are never added to the scene, so they get no messages and serve only as
// templates handed to the enemies below.
var child = Make("Child", 0, 0).AddComponent<Child>().gameObject;
var bullet = Make("Bullet", 0, 0).AddComponent<Bullet>().gameObject;

var parent = Make("Parent", -4, 3).AddComponent<Parent>();
Scene.Set(parent, ("spawnChild", child));
var hugger = Make("Hugger", -5, 0).AddComponent<Huggers>();
var talker = Make("Talker", 1, 5).AddComponent<Talkers>();
Scene.Set(talker, ("attackDistance", 5f), ("backOffDistance", 2f), ("walkBackSpeed", 3f), ("bullet", bullet), ("projectileSpeed", 8f));
var truck = Make("Truck", 3, -3, "IceCreamTruck").AddComponent<IceCreamTruck>();
// With radius 2, the kid at (4, -1), about 2.24 from the truck, overlaps it from the first frame,
// since 2.24 is under 2 + 0.5.
truck.gameObject.GetComponent<Collider2D>().radius = 2f;
Scene.Set(truck, ("attackDistance", 4f), ("backOffDistance", 1.5f), ("walkBackSpeed", 3f), ("childPrefab", child), ("totalChildSpawn", 3));
var giver = Make("FlowerGiver", 7, 3).AddComponent<FlowerGiver>();
Scene.Set(giver, ("flowerPrefab", Make("Flower", 0, 0)));
var pivot = new GameObject("Pivot").transform;
pivot.SetParent(giver.transform);
var hitBox = pivot.gameObject.AddComponent<PolygonCollider2D>();
hitBox.enabled = false;
var kid = Make("Child", 4, -1).AddComponent<Child>();

// All of these are in play before any Awake runs, so each enemy finds the Player and the PlaySfx
// whatever the order of this list.
Scene.Add(player, sfx.gameObject, parent.gameObject, hugger.gameObject, talker.gameObject, truck.gameObject, giver.gameObject, kid.gameObject);
for (int frame = 1; frame <= 60; frame++)
{
    // Frame f puts the player at x = -8 + 0.25 f, from -7.75 up to 7.
    player.transform.position = new Vector2(-8 + frame * 0.25f, 0);
    Scene.Frame(0.1f);
    Console.WriteLine($"t={frame / 10f:F1} pivot {pivot.rotation.eulerAngles.z:F0} hit box on: {hitBox.enabled}, kid x{kid.speedMultiplier}");
    if (frame % 10 == 0) Console.WriteLine(Positions());
}
// Destroy acts at once, so the next line already shows what is left after their OnDestroy
// messages.
UnityEngine.Object.Destroy(parent.gameObject);
UnityEngine.Object.Destroy(giver.gameObject);
Console.WriteLine("Destroyed Parent and FlowerGiver: " + Positions());
Scene.End();
Console.WriteLine("Scene ended: " + Scene.Live.Count + " objects left");

static string Positions() => string.Join(", ", Scene.Live.Select(g => g.name + " " + g.transform.position));

static GameObject Make(string name, float x, float y, string tag = "Untagged")
{
    var obj = new GameObject(name) { tag = tag };
    obj.transform.position = new Vector2(x, y);
    obj.AddComponent<Collider2D>();
    return obj;
}
