/*
 * Switches a cat between a walk mode, where a root Rigidbody and capsule carry the whole rig, and
 * a ragdoll mode, where the child rigidbodies and colliders simulate freely. Input handlers only
 * store values, and Update dispatches on catState. In Walk it sets velocity and swings the paws;
 * in Ragdoll it twists the spine with torque. Toggling into ragdoll destroys the root body and
 * capsule and pushes one random body sideways. Toggling back moves the root to the spine, rebuilds
 * the root components and blends every bone from the captured ragdoll pose to the pose recorded in
 * Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class CatController : MonoBehaviour
{
    /// <summary>
    /// Local rotations of every child bone, recorded once in Awake with the root excluded; each
    /// restore blends back to this pose.
    /// </summary>
    private Dictionary<Transform, Quaternion> initialRotations = new Dictionary<Transform, Quaternion>();
    /// <summary>
    /// Overwritten by RememberRagdollPosition at the start of each restore, to serve as the blend's
    /// starting pose.
    /// </summary>
    private Dictionary<Transform, Quaternion> ragdollRotations = new Dictionary<Transform, Quaternion>();

    [SerializeField] private float turnoverForce;
    [SerializeField] private List<Rigidbody> turnoverRigidbodies;
    [SerializeField] private Rigidbody spineRb;
    [SerializeField] private float ragdollRotationTorque;
    [SerializeField] private float restorePosTime;
    [SerializeField] private float restorePosUpForce;
    [SerializeField] private float speed;
    [SerializeField] private Vector3 ragdollSpineRotation;
    [SerializeField] private float rotationSpeed;

    [SerializeField] private List<Transform> paws;
    [SerializeField] private float frontPawsDefaultRotation;
    [SerializeField] private float rearPawsDefaultRotation;
    [SerializeField] private float pawAmplitude;
    [SerializeField] private float pawAnimationSpeed;

    /// <summary>
    /// rb and col exist only outside ragdoll: RagdollOn destroys them and sets them null, and
    /// RagdollOff creates them again.
    /// </summary>
    private Rigidbody rb;
    private CapsuleCollider col;

    private bool ragdollOn;

    private CatState catState;

    private Vector3 ragdollOffset;

    private void SetUpRb()
    {
        rb.interpolation = RigidbodyInterpolation.Interpolate;
        rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        // Frozen rotation means only Rotate turns the root, so collisions cannot tip the walking
        // cat over.
        rb.constraints = RigidbodyConstraints.FreezeRotation;
    }

    private void SetUpCol()
    {
        col.radius = 0.18f;
        col.height = 0.46f;
        col.direction = 2;
        col.center = new Vector3(0f, -0.1f, 0.13f);
    }

    private void RagdollOn()
    {
        // GetComponentsInChildren includes this object, so the root body and capsule are switched
        // too, just before they are destroyed below.
        foreach (var body in GetComponentsInChildren<Rigidbody>())
        {
            body.isKinematic = false;
            var ragdollCollider = body.transform.GetComponent<Collider>();
            if (ragdollCollider != null)
            {
                ragdollCollider.enabled = true;
            }
        }

        if (rb != null)
        {
            Destroy(rb);
            rb = null;
        }
        if (col != null)
        {
            Destroy(col);
            col = null;
        }
        ragdollOn = true;
        catState = CatState.Ragdoll;
    }

    private void RagdollOff()
    {
        foreach (var body in GetComponentsInChildren<Rigidbody>())
        {
            body.isKinematic = true;
            var ragdollCollider = body.transform.GetComponent<Collider>();
            if (ragdollCollider != null)
            {
                ragdollCollider.enabled = false;
            }
        }
        
        // The root body and capsule are added after the loop, so they stay dynamic and enabled
        // rather than kinematic and disabled like the ragdoll bodies.
        if (rb == null)
        {
            rb = gameObject.AddComponent<Rigidbody>();
            SetUpRb();
        }
        
        if (col == null)
        {
            col = gameObject.AddComponent<CapsuleCollider>();
            SetUpCol();
        }
        
        ragdollOn = false;
        catState = CatState.Walk;
    }

    private void RememberRagdollPosition()
    {
        foreach (var bone in GetComponentsInChildren<Transform>())
        {
            if (bone != transform)
            {
                ragdollRotations[bone] = bone.localRotation;
            }
        }
    }

    private void CorrectPosition()
    {
        // Moves the root to the spine's world position so the new capsule appears where the
        // ragdoll lies, ignoring scale. For example, with the root yawed 90° and the spine at
        // local (0,0,1), the root moves by (1,0,0).
        transform.position += transform.rotation * spineRb.transform.localPosition;
        spineRb.transform.localPosition = Vector3.zero;
    }

    private void SetNewRotation()
    {
        var euler = spineRb.transform.localRotation.eulerAngles;
    }

    private void RestoreStraightPosition()
    {
        SetNewRotation();
        foreach (var bone in GetComponentsInChildren<Transform>())
        {
            if (bone != transform && initialRotations.ContainsKey(bone))
            {
                bone.localRotation = initialRotations[bone];
            }
        }
    }

    private void Rotate()
    {
        // Input x maps to world x and input y to world z.
        var newTargetRotation = new Vector3(movement.x, 0f, movement.y);
        // Vector3.Lerp clamps its factor. With forward (0,0,1), input (1,0,0) and a factor of 0.1,
        // the look direction becomes (0.1,0,0.9), a turn of about 6.3°.
        var newCatRotation = Vector3.Lerp(transform.forward, newTargetRotation, rotationSpeed * Time.deltaTime);
        transform.LookAt(transform.position + newCatRotation);
    }

    private Vector2 movement;
    public void OnMove(Vector2 movement)
    {
        this.movement = movement;
    }
    
    public void OnMeow()
    {
        
    }

    public void OnGrab()
    {
        
    }

    public void OnDrop()
    {
        
    }


    public void OnBite()
    {
        
    }

    public void OnStopBiting()
    {
        
    }

    public void OnPrepareJump()
    {
        
    }

    public void OnJump()
    {
        
    }

    private void TurnOver()
    {
        // The integer Random.Range excludes its upper bound, so every list index can be chosen.
        var index = Random.Range(0, turnoverRigidbodies.Count);
        turnoverRigidbodies[index].AddForce(transform.right * turnoverForce);
    }

    public void OnToggleRagdoll()
    {
        // While Restoring, neither branch matches, so toggles are ignored until the blend ends.
        if (ragdollOn && catState == CatState.Ragdoll)
        {
            Debug.Log(spineRb.transform.localPosition);
            // CorrectPosition runs first so the capsule is built at the spine. RagdollOff must
            // precede AddForce because rb is null while ragdolled. The coroutine sets Restoring
            // right away, because it runs up to its first yield when started.
            CorrectPosition();
            RagdollOff();
            StartCoroutine(RestorePoseCoroutine());
            rb.AddForce(Vector3.up * restorePosUpForce);
        }
        else if (catState == CatState.Walk)
        {
            RagdollOn();
            TurnOver();
        }
    }

    void Start()
    {
        
    }

    void Awake()
    {
        // The cat starts in walk mode with every child body kinematic before the rest pose is
        // recorded.
        RagdollOff();
        foreach (var bone in GetComponentsInChildren<Transform>())
        {
            if (bone != transform)
            {
                initialRotations[bone] = bone.localRotation;
            }
        }
    }

    private void WalkUpdate()
    {
        Rotate();
        // The vertical component keeps the current fall speed, so gravity still acts while
        // walking.
        var calculatedSpeed = transform.forward * speed * movement.magnitude;
        rb.velocity = new Vector3(
            calculatedSpeed.x,
            rb.velocity.y + calculatedSpeed.y,
            calculatedSpeed.z
        );
        AnimatePaws();
    }

    private void PrepareUpdate()
    {
        
    }

    private void FlyUpdate()
    {
        
    }

    private void HangUpdate()
    {
        
    }
    
    private void RagdollUpdate()
    {
        // Input tilts the spine about world x and z, scaled by frame time.
        var ragdollMovement = new Vector3(movement.x, 0f, movement.y) * ragdollRotationTorque * Time.deltaTime;
        spineRb.AddTorque(ragdollMovement);
    }

    private void RestoringUpdate()
    {
        
    }
    
    void Update()
    {
        switch (catState)
        {
            case CatState.Walk:
                WalkUpdate();
                break;
            case CatState.Prepare:
                PrepareUpdate();
                break;
            case CatState.Fly:
                FlyUpdate();
                break;
            case CatState.Hang:
                HangUpdate();
                break;
            case CatState.Ragdoll:
                RagdollUpdate();
                break;
            case CatState.Restoring:
                RestoringUpdate();
                break;
        }
    }

    private void AnimatePaws()
    {
        // Needs at least four paws. Indices 0–1 use the front angle and 2–3 the rear angle, and 0
        // and 2 take the negated default.
        for (int i = 0; i < 4; i++)
        {
            var paw = paws[i];
            var defaultRotation = i > 1 ? rearPawsDefaultRotation : frontPawsDefaultRotation;
            if (i == 0 || i == 2)
            {
                defaultRotation *= -1;
            }

            // Every paw swings in phase, scaled by input size. With a front default of 10,
            // amplitude 20, input 0.5 and sine 1, paw 0 sits at 0° and paw 1 at 20°.
            var zRotation = defaultRotation + Mathf.Sin(Time.time * pawAnimationSpeed) * pawAmplitude * movement.magnitude;
            paw.localRotation = Quaternion.Euler(new Vector3(paw.localEulerAngles.x, paw.localEulerAngles.y, zRotation));
        }
    }

    private IEnumerator RestorePoseCoroutine()
    {
        catState = CatState.Restoring;
        RememberRagdollPosition();
        var t = 0f;

        var bones = GetComponentsInChildren<Transform>();
        
        while (t < restorePosTime)
        {
            foreach (Transform bone in bones)
            {
                if (bone != transform)
                {
                    // Both dictionaries are indexed directly, so every child here must already
                    // have existed when Awake ran.
                    bone.localRotation = Quaternion.Lerp(ragdollRotations[bone], initialRotations[bone], t / restorePosTime);
                }
            }
            // The last frame lands just short of t = 1; RestoreStraightPosition sets the exact
            // initial pose once the blend ends.
            t += Time.deltaTime;
            yield return null;
        }

        RestoreStraightPosition();
        // Walk resumes only after the exact rest pose has been applied.
        catState = CatState.Walk;
    }
}
