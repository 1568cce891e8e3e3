/*
 * Builds the game's scene in code: a floor and a wall, a box tagged Grabable, a GameController
 * with one comment pool, and three cats, each with a CatInput: the ragdoll kitten at x -4, the
 * sphere cat at 0 and the walker at 4. Add writes each component's fields from name and value
 * pairs by reflection. The constructor ends with one frame, so every script is awake before the
 * first action. Send hands an action to all three CatInputs, and Run steps the shared Host loop at
 * sixty frames a second.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// The game's scene, built in code as its scene file would hold it: each component's serialized
/// fields are set by reflection, as Unity's loader does, and the first frame wakes them.
/// </summary>
public class Scene
{
    /// <summary>
    /// Only the floor is put on this layer, so the mask built from it (1 &lt;&lt; 8 = 256) makes
    /// every layer mask below match the floor alone.
    /// </summary>
    private const int groundLayer = 8;

    public readonly GameObject kitten;
    public readonly GameObject sphere;
    public readonly GameObject body;
    public readonly GameObject head;
    public readonly GameObject box;
    public readonly GameObject walker;
    public readonly GameController gameController;

    public Scene()
    {
        // Host keeps its objects and its clock in statics, so they are emptied first; otherwise a
        // second Scene would also run the first one's scripts and carry on its time.
        Host.Clear();
        LayerMask ground = 1 << groundLayer;
        // The 40 by 1 by 40 box centred at y -0.5 has its top at y 0; it has no Rigidbody, so the
        // physics step sets bodies on top of it.
        Solid("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f)).layer = groundLayer;
        Solid("Wall", new Vector3(0f, 1f, 2.6f), new Vector3(4f, 2f, 0.2f));
        // The 0.2 cube centred at y 0.1 rests on the floor, and its nearest point (0, 0.2, 0.35)
        // is about 0.14 from the sphere cat's head at (0, 0.3, 0.25), inside the 0.3 grabRadius of
        // the head's Grabber.
        box = Solid("Box", new Vector3(0f, 0.1f, 0.45f), new Vector3(0.2f, 0.2f, 0.2f));
        box.tag = "Grabable";
        box.AddComponent<Rigidbody>();

        var pool = ScriptableObject.CreateInstance<CommentPool>();
        // This must equal the walker's commentsTag, because pushTag adds a line only from a pool
        // whose tag matches.
        pool.tag = "meow";
        pool.pool = new List<string> { "So cute!", "Again, again!", "That cat has opinions." };
        gameController = Add<GameController>(new GameObject("GameController"), "commentPools", new List<CommentPool> { pool });

        // The kitten's root has no body of its own: RagdollOff gives it one.
        kitten = new GameObject("Kitten");
        kitten.transform.position = new Vector3(-4f, 0.28f, 0f);
        var spine = Part("Spine", kitten, Vector3.zero, new Vector3(0.2f, 0.2f, 0.4f));
        // The front paws are at z 0.15 and the rear paws at -0.15; the walker's paws copy these
        // local positions in the same order.
        var paws = new[] { new Vector3(-0.08f, -0.15f, 0.15f), new Vector3(0.08f, -0.15f, 0.15f), new Vector3(-0.08f, -0.15f, -0.15f), new Vector3(0.08f, -0.15f, -0.15f) }
            .Select(at => Part("Paw", kitten, at, new Vector3(0.05f, 0.1f, 0.05f))).ToList();
        kitten.AddComponent<CatInput>();
        Add<CatController>(kitten, "turnoverForce", 6f, "turnoverRigidbodies", paws.Append(spine).ToList(), "spineRb", spine,
            "ragdollRotationTorque", 300f, "restorePosTime", 0.5f, "restorePosUpForce", 20f, "speed", 1.5f, "rotationSpeed", 5f,
            "paws", paws.Select(p => p.transform).ToList(), "frontPawsDefaultRotation", 20f, "rearPawsDefaultRotation", 15f,
            "pawAmplitude", 15f, "pawAnimationSpeed", 10f);

        // The sphere cat: a kinematic sphere, and the body that its FixedJoint holds below it.
        sphere = new GameObject("Sphere");
        sphere.transform.position = new Vector3(0f, 0.8f, 0f);
        var sphereRb = sphere.AddComponent<Rigidbody>();
        sphereRb.isKinematic = true;
        body = Solid("Body", new Vector3(0f, 0.2f, 0f), new Vector3(0.3f, 0.2f, 0.6f));
        var catRb = body.AddComponent<Rigidbody>();
        var anchor = Child("Anchor", body, new Vector3(0f, 0.6f, 0f));
        var catRoot = Child("Root", body, Vector3.zero);
        Child("Tail", catRoot, new Vector3(0f, 0f, -0.3f));
        head = Child("Head", catRoot, new Vector3(0f, 0.1f, 0.25f));
        // The joint records the sphere's offset from the body when connectedBody is set, so both
        // positions must be final before this line; the sphere then stays 0.6 above the body.
        body.AddComponent<FixedJoint>().connectedBody = sphereRb;
        sphere.AddComponent<CatInput>();
        // These arguments are evaluated before CatSphere is added, so the head's Grabber, the
        // body's CatIsGrounded and the sphere's AudioSource and SoundRandomizer already exist.
        Add<CatSphere>(sphere, "speed", 2f, "rotationSpeed", 5f, "targetHeight", 0.8f, "catHeightLayers", ground,
            "oscillationSpeed", 2f, "oscillationDistance", 0.004f, "sphereDaeaemonSummoner", body, "sphaeraDaemonemVocatoremLocum", anchor,
            "biter", Add<Grabber>(head, "grabRadius", 0.3f), "minJumpForce", 100f, "maxJumpForce", 400f, "maxJumpPrepareTime", 1f,
            "prepareHeight", 0.9f, "turnOverForce", 30f, "catGround", Add<CatIsGrounded>(body, "groundLayers", ground, "distance", 0.3f),
            "catRb", catRb, "catRoot", catRoot.transform, "glowa", head.transform, "meower", Voice(sphere, "purr"));

        // The 0.3 cube centred at y 0.15 stands on the floor, and its 0.25 ground ray reaches down
        // to y -0.1, past the floor top at 0.
        walker = Solid("Walker", new Vector3(4f, 0.15f, 0f), new Vector3(0.3f, 0.3f, 0.5f));
        var walkerRb = walker.AddComponent<Rigidbody>();
        walker.AddComponent<CatInput>();
        Add<CatIsGrounded>(walker, "groundLayers", ground, "distance", 0.25f);
        Add<CatWalking>(walker, "maxSpeed", 1.5f, "acceleration", 3f, "rotationSpeed", 5f);
        Add<PawsAnimation>(walker, "paws", paws.Select(p => Child("Paw", walker, p.transform.localPosition).transform).ToList(),
            "frontPawsDefaultRotation", 20f, "rearPawsDefaultRotation", 15f, "pawAmplitude", 10f, "pawAnimationSpeed", 10f, "rb", walkerRb);
        Add<CatMeowing>(walker, "commentsTag", "meow", "soundRandomizer", Voice(walker, "meow"));
        // One 1/60 s frame runs Awake and Start on every script, then a first Update and a physics
        // step.
        Host.Frame(1f / 60f);
    }

    /// <summary>
    /// Hands an action's message to each cat, as PlayerInput does.
    /// </summary>
    public void Send(string message, object value)
    {
        foreach (var cat in new[] { kitten, sphere, walker })
        {
            // InputValue wraps the value unchanged: a Vector2, or a float that is 0 when no number
            // was typed, which reads as a release.
            cat.GetComponent<CatInput>().SendMessage(message, new InputValue(value), SendMessageOptions.DontRequireReceiver);
        }
    }

    public void Run(float seconds)
    {
        // Subtracting half a frame rounds to the nearest count: 0.5 s gives 30 - 0.5 = 29.5, so
        // frames 0 to 29 run, and a product like 30.000002 cannot add a thirty-first.
        for (var frame = 0; frame < seconds * 60f - 0.5f; frame++)
        {
            Host.Frame(1f / 60f);
        }
    }

    /// <summary>
    /// The fields alternate a name and a value. The name must be declared on T, public or private,
    /// or GetField gives null and SetValue throws.
    /// </summary>
    private static T Add<T>(GameObject owner, params object[] fields) where T : Component, new()
    {
        var component = owner.AddComponent<T>();
        for (var i = 0; i < fields.Length; i += 2)
        {
            typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(component, fields[i + 1]);
        }
        return component;
    }

    private static GameObject Child(string name, GameObject parent, Vector3 localPosition)
    {
        var child = new GameObject(name);
        // The parent is set while the child is still at the origin, and the local position after
        // it, so the given position is relative to the parent.
        child.transform.parent = parent.transform;
        child.transform.localPosition = localPosition;
        return child;
    }

    private static GameObject Solid(string name, Vector3 position, Vector3 size)
    {
        var solid = new GameObject(name);
        solid.transform.position = position;
        solid.AddComponent<BoxCollider>().size = size;
        return solid;
    }

    private static Rigidbody Part(string name, GameObject parent, Vector3 localPosition, Vector3 size)
    {
        var part = Child(name, parent, localPosition);
        part.AddComponent<BoxCollider>().size = size;
        return part.AddComponent<Rigidbody>();
    }

    /// <summary>
    /// A SoundRandomizer with its AudioSource and two blank clips: a name, no sound.
    /// </summary>
    private static SoundRandomizer Voice(GameObject owner, string clip)
    {
        // The clips are named purr1 and purr2, or meow1 and meow2; the host prints these names for
        // sources that are playing.
        var clips = new List<AudioClip> { new AudioClip { name = clip + "1" }, new AudioClip { name = clip + "2" } };
        return Add<SoundRandomizer>(owner, "clips", clips, "audioSource", owner.AddComponent<AudioSource>());
    }
}
