/*
 * Drives a hover body, rb, that glides at a set height above catHeightLayers with a cosine bob. A
 * FixedJoint on sphereDaeaemonSummoner links that object to rb. Jumping and ragdolling both detach
 * by destroying that joint. RestoreJoint teleports rb to sphaeraDaemonemVocatoremLocum and adds a
 * new joint. The flags ragdollOff, isJumping and isRestoring decide who reattaches: Land does so
 * only when the cat is not ragdolled and no blend is running, and the restore coroutine does so
 * only when no jump is in the air.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UIElements;

[RequireComponent(typeof(CatInput))]
public class CatSphere : MonoBehaviour
{
    /// <summary>
    /// True unless ragdolled: the joint is attached, or comes back when a jump lands; every toggle
    /// flips it, except while the pose is restoring.
    /// </summary>
    private bool ragdollOff = true;
    
    private Vector2 movement;

    /// <summary>
    /// The Rigidbody on this object; WalkUpdate moves it and RestoreJoint reconnects it.
    /// </summary>
    private Rigidbody rb;
    
    [SerializeField] private float speed;
    [SerializeField] private float rotationSpeed;
    [SerializeField] private float targetHeight;
    [SerializeField] private LayerMask catHeightLayers;
    [SerializeField] private float oscillationSpeed;
    [SerializeField] private float oscillationDistance;

    [SerializeField] private GameObject sphereDaeaemonSummoner;
    [SerializeField] private GameObject sphaeraDaemonemVocatoremLocum;

    [SerializeField] private Grabber biter;

    [SerializeField] private float minJumpForce;
    [SerializeField] private float maxJumpForce;
    [SerializeField] private float maxJumpPrepareTime;
    [SerializeField] private float flySteeringSensitivity;

    [NonSerialized] public bool isJumping;
    /// <summary>
    /// Being negative, this threshold makes a landing require catRb to be falling. A frame where
    /// the body is still grounded at take-off, with upward or zero speed, is not counted.
    /// </summary>
    [SerializeField] private float epsSpeed = -0.01f;
    /// <summary>
    /// Multiplies the whole hover height while a jump is held down.
    /// </summary>
    [SerializeField] private float prepareHeight = 0.3f;

    private float jumpForce;
    [SerializeField] private float turnOverForce;
    private float prepareStartTime;
    
    [SerializeField] private CatIsGrounded catGround;
    [SerializeField] private Rigidbody catRb;
    
    private bool preparingJumping;

    [SerializeField] private Transform catRoot;

    private Dictionary<Transform, Quaternion> initialRotations = new Dictionary<Transform, Quaternion>();
    private Dictionary<Transform, Quaternion> ragdollRotations = new Dictionary<Transform, Quaternion>();

    private bool isRestoring;

    [SerializeField] private float restorePosTime = 0.3f;

    [SerializeField] private float restorePosUpForce = 10f;

    [SerializeField] private Vector3 rootRotationTarget;
    [SerializeField] private Quaternion targetGlowaRotation;
    [SerializeField] private Transform glowa;

    [SerializeField] private SoundRandomizer meower;
    
    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
        // Records the rest pose of every bone under catRoot, excluding catRoot itself, as the
        // target of the restore blend.
        foreach (var bone in catRoot.GetComponentsInChildren<Transform>())
        {
            if (bone != catRoot)
            {
                initialRotations[bone] = bone.localRotation;
            }
        }
    }

    private void Rotate()
    {
        var newTargetRotation = new Vector3(movement.x, 0f, movement.y);
        var newCatRotation = Vector3.Lerp(transform.forward, newTargetRotation, rotationSpeed * Time.deltaTime);
        transform.LookAt(transform.position + newCatRotation);
    }

    public void OnMove(Vector2 movement)
    {
        this.movement = movement;
    }

    /// <summary>
    /// The flag and the start time are set even when airborne, so a press in the air still crouches
    /// the hover and times the hold.
    /// </summary>
    public void OnPrepareJump()
    {
        preparingJumping = true;
        prepareStartTime = Time.time;
        if (!catGround.isGrounded)
        {
            Debug.Log("wanted to prepare to jump, but is not grounded");
        }
    }

    public void OnJump()
    {
        // Cleared before the ground check, so the hover leaves its crouch even when the jump is
        // refused.
        preparingJumping = false;
        if (!catGround.isGrounded)
        {
            Debug.Log("wanted to jump, but is not grounded");
            return;
        }

        var prepareJumpTime = Time.time - prepareStartTime;
        // Mathf.Lerp clamps its factor. With min 100, max 500 and a 1 s maximum, a 0.5 s hold
        // gives 300, and a 2 s hold gives 500.
        jumpForce = Mathf.Lerp(minJumpForce, maxJumpForce, prepareJumpTime / maxJumpPrepareTime);
        
        // The joint is destroyed before the push so catRb is not held back by it.
        RemoveJoint();
        
        catRb.AddForce(transform.up * jumpForce);
        isJumping = true;
    }

    private void RememberRagdollPosition()
    {
        foreach (var bone in catRoot.GetComponentsInChildren<Transform>())
        {
            if (bone != catRoot)
            {
                ragdollRotations[bone] = bone.localRotation;
            }
        }
    }
    
    /// <summary>
    /// The bones are made kinematic so physics cannot fight the blend, then made dynamic again and
    /// the joint is restored once it ends, or, if a jump is still in the air, when it lands.
    /// </summary>
    private IEnumerator RestorePoseCoroutine()
    {
        isRestoring = true;
        RememberRagdollPosition();
        var t = 0f;

        var bones = catRoot.GetComponentsInChildren<Transform>();
        foreach (Transform bone in bones)
        {
            if (bone != catRoot)
            {
                var boneRb = bone.GetComponent<Rigidbody>();
                if (boneRb != null)
                {
                    boneRb.isKinematic = true;
                }
            }
        }
        
        while (t < restorePosTime)
        {
            foreach (Transform bone in bones)
            {
                if (bone != catRoot)
                {
                    bone.localRotation = Quaternion.Lerp(ragdollRotations[bone], initialRotations[bone], t / restorePosTime);
                }
            }
            t += Time.deltaTime;
            yield return null;
        }
        // The last blended frame stops short of the target, so the exact rest pose is set here
        // before physics resumes.
        foreach (Transform bone in bones)
        {
            if (bone != catRoot)
            {
                bone.localRotation = initialRotations[bone];
                var boneRb = bone.GetComponent<Rigidbody>();
                if (boneRb != null)
                {
                    boneRb.isKinematic = false;
                }
            }
        }

        isRestoring = false;
        // If a jump is still airborne, Land reattaches the joint instead.
        if (!isJumping)
        {
            RestoreJoint();
        }
    }

    private void TurnOver()
    {
        catRb.AddForce(transform.right * turnOverForce);
    }
    
    public void OnMeow()
    {
        if (meower == null)
        {
            return;
        }
        
        meower.Play();
    }

    private void Land()
    {
        isJumping = false;
        if (ragdollOff && !isRestoring)
        {
            RestoreJoint();
        }
        Debug.Log("Land!");
    }

    private void WalkUpdate()
    {
        Rotate();
        
        // The forward step is scaled by frame time, but the cosine bob added to it is not.
        var calculatedDirection = transform.forward * speed * movement.magnitude * Time.deltaTime;
        calculatedDirection += new Vector3(0f, Mathf.Cos(Time.time * oscillationSpeed) * oscillationDistance, 0f);
        // The raycast uses default layers, and the whole step is skipped if anything lies within
        // its length.
        if (!Physics.Raycast(transform.position, calculatedDirection, calculatedDirection.magnitude))
        {
            rb.MovePosition(rb.position + calculatedDirection);
        }

        UpdateHeight();
    }

    private void UpdateHeight()
    {
        // Only whether something lies below on catHeightLayers matters; the height set is an
        // absolute world y, not relative to the hit point.
        Physics.Raycast(transform.position, Vector3.down, out RaycastHit hitInfo, Mathf.Infinity, catHeightLayers);
        if (hitInfo.collider != null)
        {
            // With targetHeight 1, oscillationDistance 0.1 and cosine 1, y is 1.1, or 0.33 while
            // preparing with prepareHeight 0.3.
            transform.position = new Vector3(
                transform.position.x, 
                (targetHeight + Mathf.Cos(Time.time * oscillationSpeed) * oscillationDistance) * (preparingJumping ? prepareHeight : 1f),
                transform.position.z
            );    
        }
           
    }

    private void Update()
    {
        WalkUpdate();

        CheckLanding();
    }

    private void CheckLanding()
    {
        // All three conditions are needed: a jump in progress, ground contact and downward speed
        // beyond epsSpeed.
        if (isJumping && catGround.isGrounded && catRb.velocity.y < epsSpeed)
        {
            Land();
        }
    }

    public void RemoveJoint()
    {
        // Only the FixedJoint on sphereDaeaemonSummoner is removed.
        Destroy(sphereDaeaemonSummoner.GetComponent<FixedJoint>());
    }

    public void RestoreJoint()
    {
        // A FixedJoint locks the relative pose it starts with, so rb is placed at
        // sphaeraDaemonemVocatoremLocum first.
        rb.transform.position = sphaeraDaemonemVocatoremLocum.transform.position;
        var joint = sphereDaeaemonSummoner.AddComponent<FixedJoint>();
        joint.connectedBody = rb;
    }

    public void OnToggleRagdoll()
    {
        if (isRestoring)
        {
            return;
        }
        // Going into ragdoll detaches the joint and pushes catRb sideways. Coming out starts the
        // blend and pushes catRb up.
        if (ragdollOff)
        {
            RemoveJoint();
            TurnOver();
        }
        else
        {
            StartCoroutine(RestorePoseCoroutine());
            catRb.AddForce(Vector3.up * restorePosUpForce);
        }
        ragdollOff = !ragdollOff;
    }

    public void OnBite()
    {
        biter.Grab();
        Debug.Log("bite");
    }

    public void OnStopBiting()
    {
        biter.Release();
        Debug.Log("bite no longer");
    }
}
