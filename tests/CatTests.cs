/*
 * Exercises the kitten, sphere cat, walker and game controller by sending named input messages
 * through scene.Send, advancing time with scene.Run or single Host.Frame steps, then asserting on
 * positions, rotations, velocities and which components exist. Input sent once stays in effect
 * until another message replaces it, so each test sends, runs and checks in sequence. Swing and
 * Flat are shared measuring helpers, and JumpHeight builds its own scene for each call.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each job of the game, driven through CatInput's messages on the example's scene.
/// </summary>
public class CatTests
{
    /// <summary>
    /// xUnit creates a new CatTests instance for each fact, so every test starts from its own
    /// Scene.
    /// </summary>
    private readonly Scene scene = new Scene();

    /// <summary>
    /// Horizontal distance with height ignored: for example, (3,5,4) against (0,0,0) gives 5.
    /// </summary>
    private static float Flat(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, 0f, a.z - b.z).magnitude;

    /// <summary>
    /// How far the paw swings over a third of a second.
    /// </summary>
    private static float Swing(Transform paw)
    {
        // Steps 20 frames of 1/60 s and records the paw's local z angle. The angles are read in
        // Unity's 0–360 range, so a swing that crossed zero would read as nearly 360.
        var angles = Enumerable.Range(0, 20).Select(_ =>
        {
            Host.Frame(1f / 60f);
            return paw.localEulerAngles.z;
        }).ToArray();
        return angles.Max() - angles.Min();
    }

    [Fact]
    public void KittenWalksTowardsTheStickTurningAndStandsWithoutIt()
    {
        var kitten = scene.kitten.transform;
        // GetComponentsInChildren lists the root transform first; skipping two also drops the
        // transform at index 1, which the ragdoll test uses as the spine.
        var paws = kitten.GetComponentsInChildren<Transform>().Skip(2).ToArray();
        var start = kitten.position;
        scene.Send("OnMoveInput", new Vector2(1f, 0f));
        scene.Run(1f);
        Assert.InRange(kitten.forward.x, 0.9f, 1f);
        Assert.True(kitten.position.x - start.x > 0.5f);
        Assert.InRange(Swing(paws[1]), 5f, 30f);

        // The stop is given 0.1 s to settle before the 0.5 s stillness check.
        scene.Send("OnMoveInput", Vector2.zero);
        scene.Run(0.1f);
        var standing = kitten.position;
        scene.Run(0.5f);
        Assert.InRange(Flat(kitten.position, standing), 0f, 0.001f);
        // The rest angles are in 0–360 form, so 340 and 345 are tilts of -20 and -15 degrees.
        Assert.Equal(new[] { 340f, 20f, 345f, 15f }, paws.Select(p => (float)System.Math.Round(p.localEulerAngles.z, 2)));
    }

    [Fact]
    public void KittenRagdollsThenGetsUpWhereItFellStraightAndWalksAgain()
    {
        var kitten = scene.kitten;
        var spine = kitten.GetComponentsInChildren<Transform>()[1];
        scene.Send("OnMoveInput", new Vector2(1f, 0f));
        scene.Run(1f);
        scene.Send("OnRagdollInput", 1f);
        // A sideways push along z after ragdolling makes the fall land away from the walking line.
        spine.GetComponent<Rigidbody>().AddForce(new Vector3(0f, 0f, 30f));
        scene.Run(0.1f);
        Assert.Null(kitten.GetComponent<Rigidbody>());
        Assert.Null(kitten.GetComponent<CapsuleCollider>());
        // While ragdolled, the root has no body or capsule, and every child body is simulated.
        Assert.All(kitten.GetComponentsInChildren<Rigidbody>(), b => Assert.False(b.isKinematic));
        var pose = spine.localRotation;
        // Move input during the ragdoll only has to change the limp pose here.
        scene.Send("OnMoveInput", new Vector2(1f, 0f));
        scene.Run(0.5f);
        Assert.NotEqual(pose, spine.localRotation);

        var fell = spine.position;
        scene.Send("OnRagdollInput", 1f);
        var frames = 0;
        // The loop runs at most 60 frames waiting for an exact identity spine rotation; on
        // timeout, the check at 74 fails. Each frame the root must stay within 1 mm of where the
        // spine fell.
        while (!spine.localRotation.Equals(Quaternion.identity) && frames++ < 60)
        {
            Assert.InRange(Flat(kitten.transform.position, fell), 0f, 0.001f);
            Host.Frame(1f / 60f);
        }
        Assert.All(kitten.GetComponentsInChildren<Transform>().Skip(1), t => Assert.Equal(Quaternion.identity, t.localRotation));
        Assert.NotNull(kitten.GetComponent<Rigidbody>());
        Assert.NotNull(kitten.GetComponent<CapsuleCollider>());
        // Skip(1) leaves out the root body, which stays simulated, and requires every limb body to
        // be kinematic again.
        Assert.All(kitten.GetComponentsInChildren<Rigidbody>().Skip(1), b => Assert.True(b.isKinematic));
        scene.Run(0.5f);
        Assert.True(Flat(kitten.transform.position, fell) > 0.3f);
    }

    [Fact]
    public void SphereCatHoversTowardsTheStickWithItsBodyAndStopsAtTheWall()
    {
        scene.Send("OnMoveInput", new Vector2(0f, 1f));
        scene.Run(3f);
        // Input (0,1) drives along +z. After 3 s the sphere hovers at about 0.8 and has stopped
        // short of the wall at z 2.45–2.5, with the body directly above it.
        Assert.InRange(scene.sphere.transform.position.y, 0.79f, 0.81f);
        Assert.InRange(scene.sphere.transform.position.z, 2.45f, 2.5f);
        Assert.InRange(Flat(scene.body.transform.position, scene.sphere.transform.position), 0f, 0.001f);
    }

    private static float JumpHeight(float hold)
    {
        var scene = new Scene();
        var body = scene.body.transform;
        scene.Send("OnJumpInput", 1f);
        scene.Run(hold);
        scene.Send("OnJumpInput", 0f);
        // Samples body height over 150 frames (2.5 s) and keeps the peak.
        var height = Enumerable.Range(0, 150).Max(_ =>
        {
            Host.Frame(1f / 60f);
            return body.position.y;
        });
        Assert.False(scene.sphere.GetComponent<CatSphere>().isJumping);
        scene.Send("OnMoveInput", new Vector2(0f, 1f));
        scene.Run(0.5f);
        Assert.InRange(Flat(body.position, scene.sphere.transform.position), 0f, 0.001f);
        return height;
    }

    [Fact]
    public void SphereCatJumpsAsHighAsTheHoldGivesAndLandsOnItsSphere()
    {
        var half = JumpHeight(0.5f);
        var full = JumpHeight(1f);
        Assert.InRange(half, 0.8f, 1.2f);
        Assert.InRange(full, half + 1f, 2.6f);
        // A 1.5 s hold matching a 1 s hold within 0.02 means the hold stops adding height by 1 s.
        Assert.InRange(JumpHeight(1.5f), full - 0.02f, full + 0.02f);
    }

    [Fact]
    public void SphereCatRefusesAJumpInTheAir()
    {
        var body = scene.body.GetComponent<Rigidbody>();
        scene.Send("OnJumpInput", 1f);
        scene.Run(0.5f);
        scene.Send("OnJumpInput", 0f);
        scene.Run(0.2f);
        // Press and release arrive while the cat is still rising, and within the same frame.
        scene.Send("OnJumpInput", 1f);
        scene.Send("OnJumpInput", 0f);
        var rising = body.velocity.y;
        Host.Frame(1f / 60f);
        // A lower vertical speed after one frame means no new upward push was applied.
        Assert.True(body.velocity.y < rising);
    }

    [Fact]
    public void SphereCatRagdollsAndGetsItsJointBackOnceThePoseHasBlended()
    {
        scene.Send("OnRagdollInput", 1f);
        scene.Run(0.5f);
        Assert.Null(scene.body.GetComponent<FixedJoint>());
        // The second ragdoll message gets the cat up; the joint returns between 0.1 s and 0.4 s
        // later.
        scene.Send("OnRagdollInput", 1f);
        scene.Run(0.1f);
        Assert.Null(scene.body.GetComponent<FixedJoint>());
        scene.Run(0.3f);
        Assert.NotNull(scene.body.GetComponent<FixedJoint>());

        void LeapAndRagdoll()
        {
            scene.Send("OnJumpInput", 1f);
            scene.Run(1f);
            scene.Send("OnJumpInput", 0f);
            scene.Run(0.2f);
            scene.Send("OnRagdollInput", 1f);
        }

        // Ragdolled in the air, the cat lands limp and gets its joint back only when it gets up.
        LeapAndRagdoll();
        scene.Run(2f);
        Assert.False(scene.sphere.GetComponent<CatSphere>().isJumping);
        Assert.Null(scene.body.GetComponent<FixedJoint>());
        scene.Send("OnRagdollInput", 1f);
        scene.Run(0.5f);
        Assert.NotNull(scene.body.GetComponent<FixedJoint>());

        // Got up in the air, it lands on a single joint, which the next ragdoll removes.
        LeapAndRagdoll();
        scene.Run(0.1f);
        scene.Send("OnRagdollInput", 1f);
        scene.Run(2f);
        scene.Send("OnRagdollInput", 1f);
        scene.Run(0.1f);
        // GetComponent returns the first FixedJoint, so null means no joint remains after a single
        // ragdoll.
        Assert.Null(scene.body.GetComponent<FixedJoint>());
    }

    [Fact]
    public void SphereCatBitesTheBoxInReachCarriesItAndLetsItGo()
    {
        var box = scene.box.transform;
        scene.Send("OnBiteInput", 1f);
        scene.Send("OnMoveInput", new Vector2(0f, 1f));
        scene.Run(0.5f);
        // The bite joins the box to the head with a FixedJoint, and the carry moves the box to z
        // 1.2–1.6.
        Assert.Same(scene.box.GetComponent<Rigidbody>(), scene.head.GetComponent<FixedJoint>().connectedBody);
        Assert.InRange(box.position.z, 1.2f, 1.6f);

        scene.Send("OnBiteInput", 0f);
        scene.Run(0.5f);
        Assert.Null(scene.head.GetComponent<FixedJoint>());
        // Moved out of reach, the box gets no joint on a fresh bite.
        box.position = new Vector3(5f, 0.1f, 5f);
        scene.Send("OnBiteInput", 1f);
        scene.Run(0.1f);
        Assert.Null(scene.head.GetComponent<FixedJoint>());
    }

    [Fact]
    public void WalkerEasesUpToItsSpeedOnTheGroundOnlyAndSwingsItsPaws()
    {
        var body = scene.walker.GetComponent<Rigidbody>();
        var paw = scene.walker.GetComponentsInChildren<Transform>()[1];
        // Swing runs its own 20 frames, so the idle paw is checked over a third of a second.
        Assert.InRange(Swing(paw), 0f, 0.001f);
        scene.Send("OnMoveInput", new Vector2(0f, 1f));
        scene.Run(0.1f);
        // Speed is only 0.1–0.6 after 0.1 s, and it reaches 1.45–1.5 after 2 s.
        Assert.InRange(body.velocity.z, 0.1f, 0.6f);
        scene.Run(2f);
        Assert.InRange(body.velocity.z, 1.45f, 1.5f);
        Assert.InRange(Swing(paw), 5f, 30f);

        // Lifted 2 m, the walker keeps exactly zero x velocity and its earlier z speed, so input
        // is ignored in the air.
        scene.walker.transform.position += Vector3.up * 2f;
        scene.Send("OnMoveInput", new Vector2(1f, 0f));
        scene.Run(0.2f);
        Assert.Equal(0f, body.velocity.x);
        Assert.InRange(body.velocity.z, 1.45f, 1.5f);
    }

    [Fact]
    public void MeowPlaysEachCatsClipAndTheWalkerEarnsACommentAndPoints()
    {
        // One meow message plays both clips, adds exactly one comment from the list and gives 5
        // points.
        scene.Send("OnMeowInput", 1f);
        Assert.StartsWith("purr", scene.sphere.GetComponent<AudioSource>().clip.name);
        Assert.StartsWith("meow", scene.walker.GetComponent<AudioSource>().clip.name);
        Assert.True(scene.walker.GetComponent<AudioSource>().isPlaying);
        Assert.Contains(Assert.Single(scene.gameController.comments), new[] { "So cute!", "Again, again!", "That cat has opinions." });
        Assert.Equal(5, scene.gameController.points);
        // Pushing "purr" afterwards adds no second comment.
        scene.gameController.pushTag("purr");
        Assert.Single(scene.gameController.comments);
    }
}
