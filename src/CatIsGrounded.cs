using UnityEngine;

/// <summary>
/// Grounded while a short ray down from this transform hits one of the ground layers.
/// </summary>
public class CatIsGrounded : MonoBehaviour
{
    [SerializeField] private LayerMask groundLayers;
    [SerializeField] private float distance = 0.2f;

    public bool isGrounded => Physics.Raycast(transform.position, Vector3.down, distance, groundLayers);
}
