/*
 * Moves an enemy each physics step toward its target, or toward the world origin when it has none,
 * turning gradually and scaling forward speed by a curve sampled over time. When moving is off,
 * the curve position resets to its start.
 */
using UnityEngine;

public class SimpleEnemyMovement : MonoBehaviour
{
    Rigidbody rb;
    Animator anim;
    public Transform target;
    [SerializeField] float turnSlerp;

    [SerializeField] AnimationCurve inboundVelocityCurve;
    [SerializeField] float curvePeriod;
    [SerializeField] float inboundSpeed;
    [SerializeField] bool pingPong;
    Vector3 currentVelocity;

    Vector3 targetDir;
    [HideInInspector] public bool moving = true;

    float value;
    int sign = 1;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        anim = GetComponent<Animator>();
    }

    void FixedUpdate()
    {
        if (moving)
        {
            if (target != null)
            {
                targetDir = (target.position - rb.position).normalized;
            }
            else
            {
                targetDir = (Vector3.zero - rb.position).normalized;
            }
            // Flattening keeps the enemy upright, turning only around the vertical axis.
            targetDir.y = 0f;
            targetDir = targetDir.normalized;
            rb.MoveRotation(Quaternion.LookRotation(Vector3.Slerp(transform.forward, targetDir, turnSlerp * Time.fixedDeltaTime)));

            // value crosses 0..1 once per curvePeriod seconds, and sign sets its direction.
            value += (Time.fixedDeltaTime / curvePeriod) * sign;
            CheckValueLoop();

            currentVelocity = inboundVelocityCurve.Evaluate(value) * inboundSpeed * transform.forward;
            anim.SetFloat("WalkSpeed", currentVelocity.magnitude);
            rb.MovePosition(transform.position + currentVelocity * Time.fixedDeltaTime);
        }
        else
        {
            sign = 1;
            value = 0f;
        }
    }

    void Flip()
    {
        value *= -1;
        sign *= -1;
    }

    void CheckValueLoop()
    {
        if (value >= 1)
        {
            if (pingPong)
            {
                Flip();
                // In ping-pong, flipping and adding 2 reflects value back below 1: 1.02 becomes
                // -1.02, then 0.98, now counting down. Without ping-pong, value wraps back to the
                // start.
                value += 2;
            }
            else
            {
                value--;
            }
        }
        else if (value <= 0)
        {
            Flip();
        }
    }
}
