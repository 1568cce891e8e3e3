/*
 * Walks a Rigidbody on this object by setting its horizontal velocity from a speed eased toward
 * input size times maxSpeed, keeping vertical velocity. Walking stops whenever CatIsGrounded
 * reports no ground and resumes on a grounded frame, with movement starting on the frame after
 * that.
 */
using UnityEngine;

[RequireComponent(typeof(CatInput))]
public class CatWalking : MonoBehaviour
{
    private Vector2 movement = Vector2.zero;

    [SerializeField] private float maxSpeed;
    [SerializeField] private float acceleration;
    [SerializeField] private float rotationSpeed;
    private float speed;

    [SerializeField] private bool isWalking;

    private Rigidbody rb;

    private Vector3 v;

    private CatIsGrounded catGround;
    
    public void Walk(Vector2 movement)
    {
        this.movement = movement;
    }

    private void CalculateSpeed()
    {
        // With speed 0, maxSpeed 4, full input, acceleration 5 and a frame of 0.02 s, the factor
        // is 0.1, so speed becomes 0.4.
        speed = Mathf.Lerp(speed, movement.magnitude * maxSpeed, acceleration * Time.deltaTime);
    }

    private void Rotate()
    {
        var newTargetRotation = new Vector3(movement.x, 0f, movement.y);
        var newCatRotation = Vector3.Lerp(transform.forward, newTargetRotation, rotationSpeed * Time.deltaTime);
        transform.LookAt(transform.position + newCatRotation);
    }
    
    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
        catGround = GetComponent<CatIsGrounded>();
    }

    private void Update()
    {
        // Losing ground clears isWalking. The else branch sets it again on the next grounded
        // frame, but velocity is only written from the frame after.
        if (!catGround.isGrounded)
        {
            isWalking = false;
        }
        
        if (isWalking)
        {
            CalculateSpeed();
            Rotate();
            v = transform.forward * speed;
            rb.velocity = new Vector3(v.x, rb.velocity.y, v.z);
        }
        else if (catGround.isGrounded)
        {
            isWalking = true;
        }
    }
}
