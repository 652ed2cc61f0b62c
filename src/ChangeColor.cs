/*
 * Lets UI sliders set one color channel and a pointer click pick a random opaque color. Either
 * change goes to the object's Renderer material or, when there is no Renderer, to its Light.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ChangeColor : MonoBehaviour, IPointerClickHandler
{
    void OnEnable()
    {
    }

    public void SetRed(float value) { OnValueChanged(value, 0); }
    public void SetGreen(float value) { OnValueChanged(value, 1); }
    public void SetBlue(float value) { OnValueChanged(value, 2); }

    /// <summary>
    /// channel indexes the Color: 0 red, 1 green, 2 blue. The current color is read first so the
    /// other channels keep their values; with neither component present the change is dropped.
    /// </summary>
    public void OnValueChanged(float value, int channel)
    {
        Color color = Color.white;
        if (GetComponent<Renderer>() != null)
        {
            color = GetComponent<Renderer>().material.color;
        }
        else if (GetComponent<Light>() != null)
        {
            color = GetComponent<Light>().color;
        }

        color[channel] = value;
   
        if (GetComponent<Renderer>() != null)
        {
            GetComponent<Renderer>().material.color = color;
        }
        else if (GetComponent<Light>() != null)
        {
            GetComponent<Light>().color = color;
        }
  
    }

    public void OnPointerClick(PointerEventData data)
    {
        if (GetComponent<Renderer>() != null)
        {
            // Alpha is fixed at 1, so only the red, green and blue channels are random.
            GetComponent<Renderer>().material.color = new Color(Random.value, Random.value, Random.value, 1.0f);
        }
        else if (GetComponent<Light>() != null)
        {
            GetComponent<Light>().color = new Color(Random.value, Random.value, Random.value, 1.0f);
        }
    }
}
