using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// World-space bar that follows a target and removes itself once the target is gone.
/// </summary>
public class HealthBar : MonoBehaviour
{
    [HideInInspector] public Transform target;
    [HideInInspector] public float offset;

    [SerializeField] private Slider slider;
    // Start is called before the first frame update
    void Start()
    {
        // Pushes the first child forward by offset, away from the target's pivot.
        transform.GetChild(0).localPosition = Vector3.forward * offset;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // LateUpdate runs after the target has moved this frame, so the bar does not lag a frame
        // behind.
        if(target != null)
            transform.position = target.position;
        else
            Destroy(this.gameObject); //Handles Enemy Despawn when killed.
    }

    public void UpdateSlider(float value)
    {
        slider.value = value;
    }
}
