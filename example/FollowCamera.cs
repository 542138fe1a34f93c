using UnityEngine;

/// <summary>
/// The game scene's follow-camera rig: it stays straight above its target at the target's height
/// above it, looking down, and does not turn with it.
/// </summary>
public class FollowCamera : MonoBehaviour
{
    [SerializeField] private Transform target;

    private void LateUpdate()
    {
        transform.position = target.position + Vector3.up * target.position.y;
    }
}
