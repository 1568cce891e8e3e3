/*
 * Attaches the nearest "Grabable" rigidbody within grabRadius to this object through a FixedJoint,
 * and detaches it on request. The joint field doubles as the grab state, so Grab does nothing
 * while a joint exists.
 */
using UnityEngine;

public class Grabber : MonoBehaviour
{
    private bool grabbing => joint != null;
    
    [SerializeField] private float grabRadius = default;
    
    private FixedJoint joint;

    public void Grab()
    {
        if(grabbing)
        {
            return;
        }
        
        Rigidbody r = GetGrabRigidbody();
        if(r != null)
        {  
            joint = gameObject.AddComponent<FixedJoint>();
            joint.connectedBody = r;
            Debug.Log("GRAB");
        }
    }

    public void Release()
    {
        if(grabbing)
        {
            Destroy(joint);
            Debug.Log("RELEASE");
        }
    }

    Rigidbody GetGrabRigidbody()
    {
        Collider[] overlap = Physics.OverlapSphere(transform.position, grabRadius);
        
        // Starting at infinity lets the first qualifying collider become nearest; if none
        // qualifies, null is returned and Grab adds no joint.
        float nearestSqrDist = Mathf.Infinity;
        Rigidbody nearest = null;
        foreach(Collider col in overlap)
        {
            if(col.gameObject.tag != "Grabable")
            {
                continue;
            }   
            Rigidbody r = col.gameObject.GetComponent<Rigidbody>();
            if(r == null)
            {
                continue;
            }
            // Squared distances rank the same as true distances without a square root; this
            // measures to the collider's transform origin.
            float sqrDist = (col.transform.position - transform.position).sqrMagnitude;

            if(sqrDist < nearestSqrDist)
            {
                nearestSqrDist = sqrDist;
                nearest = r;
            }
        }

        return nearest;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        // Shows the search sphere in the editor when selected.
        Gizmos.DrawWireSphere(transform.position, grabRadius);
    }
}
