using UnityEngine;

/// <summary>
/// Flips the active state of its own object.
/// </summary>
public class ActiveStateToggler : MonoBehaviour
{

    // toggle this game object
    public void ToggleActive()
    {
        gameObject.SetActive(!gameObject.activeSelf);
    }
}
