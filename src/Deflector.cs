/*
 * Pushes each Targetable object that enters the trigger diagonally forward, to the left or right
 * by its side, and makes its rigidbody kinematic again after deflectionDuration.
 */
using UnityEngine;
using System.Collections;

public class Deflector : MonoBehaviour
{
    Rigidbody rb;
    [SerializeField] float deflectionSpeed;
    [SerializeField] float deflectionDuration;

    Vector3 dir;

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Targetable"))
        {
            rb = other.GetComponent<Rigidbody>();
            // A negative local x puts the object on the deflector's left, so it goes left plus
            // forward; normalizing makes either diagonal a unit vector at 45 degrees.
            if (transform.InverseTransformPoint(other.transform.position).x < 0)
            {
                dir = (-transform.right + transform.forward);
            }
            else
            {
                dir = (transform.right + transform.forward);
            }
            dir = dir.normalized;
            StartCoroutine(Deflect(rb, dir));
        }
    }

    IEnumerator Deflect(Rigidbody rbIN, Vector3 dirIN)
    {
        rbIN.isKinematic = false;
        rbIN.AddForce(dirIN * deflectionSpeed, ForceMode.VelocityChange);
        yield return new WaitForSeconds(deflectionDuration);
        try
        {
            rbIN.isKinematic = true;
        }
        catch { }
    }
}
