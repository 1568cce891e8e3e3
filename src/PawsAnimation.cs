/*
 * Swings four paw transforms about local z every frame, around fixed front and rear angles. They
 * share one sine whose amplitude grows with the speed of rb, so a body at rest leaves the paws at
 * their default angles.
 */
using System.Collections.Generic;
using UnityEngine;

public class PawsAnimation : MonoBehaviour
{
    [SerializeField] private List<Transform> paws;
    [SerializeField] private float frontPawsDefaultRotation;
    [SerializeField] private float rearPawsDefaultRotation;
    [SerializeField] private float pawAmplitude;
    [SerializeField] private float pawAnimationSpeed;

    [SerializeField] private Rigidbody rb;

    private void AnimatePaws()
    {
        for (int i = 0; i < 4; i++)
        {
            var paw = paws[i];
            var defaultRotation = i > 1 ? rearPawsDefaultRotation : frontPawsDefaultRotation;
            if (i == 0 || i == 2)
            {
                defaultRotation *= -1;
            }

            // The full velocity magnitude is used, vertical included, so falling also swings the
            // paws.
            var zRotation = defaultRotation + Mathf.Sin(Time.time * pawAnimationSpeed) * pawAmplitude * rb.velocity.magnitude;
            paw.localRotation = Quaternion.Euler(new Vector3(paw.localEulerAngles.x, paw.localEulerAngles.y, zRotation));
        }
    }

    private void Update()
    {
        AnimatePaws();
    }
}
