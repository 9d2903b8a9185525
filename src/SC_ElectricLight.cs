/*
 * Toggles a light between its starting intensity and color and configured alternatives, with a
 * separate flag for each toggle.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
public class SC_ElectricLight : MonoBehaviour
{
    [SerializeField] private Color newColor = Color.blue;
    [SerializeField] private float newIntensity = 0.3f;
    private Color baseLightColor;
    private float baseIntensity;
    private bool isColorNormal = true;
    private bool isLightOn = true;

    /// <summary>
    /// The base values are read once here and become the targets that later toggles restore.
    /// </summary>
    private void Start()
    {
        baseLightColor = transform.GetComponent<Light>().color;
        baseIntensity = transform.GetComponent<Light>().intensity;
    }

    public void Switch()
    {
        if (isLightOn)
        {
            transform.GetComponent<Light>().intensity = newIntensity;
        }
        else
        {
            transform.GetComponent<Light>().intensity = baseIntensity;
        }

        isLightOn = !isLightOn;
    }

    /// <summary>
    /// Forces the dimmed intensity and marks the light off, so the next Switch restores the base
    /// intensity.
    /// </summary>
    public void SwitchOff()
    {
        transform.GetComponent<Light>().intensity = newIntensity;
        isLightOn = false;
    }

    public void ChangeColor()
    {
        if (isColorNormal)
        {
            transform.GetComponent<Light>().color = newColor;
        }
        else
        {
            transform.GetComponent<Light>().color = baseLightColor;
        }

        isColorNormal = !isColorNormal;
    }
}
