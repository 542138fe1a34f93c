using UnityEngine;

/// <summary>
/// Switches on the listed components of a placed copy, which stay off on its template.
/// </summary>
public class ComponentActivation : MonoBehaviour
{
    [SerializeField] private Behaviour[] components;

    public void ActivateComponents()
    {
        foreach (Behaviour component in components)
        {
            component.enabled = true;
        }
    }
}
