using UnityEngine;

/// <summary>
/// Raises onValueChange only when the axis value changes.
/// </summary>
public class InputAxisListener : MonoBehaviour 
{
    //nom de l'axe d'input (specifie en editor pour l'instant) 	
    [Header("Axis name")]
    public string axis;
    //l'event appele a chaque changement
    [Header("Event")]
    public FloatEvent onValueChange = new FloatEvent();
    //une valeur qui differe de toute autre pour initialiser le lastvalue
    float lastValue = float.NaN;

    /// <summary>
    /// lastValue starts as NaN, and NaN never equals anything, so the first frame always fires,
    /// even with a value of 0.
    /// </summary>
    void Update()
    {
        //on recupere la valeur de l'input
        float value = Input.GetAxis(axis);

        //si elle est differente de la precedente, on execute l'event
        if (value != lastValue)
        {
            lastValue = value;
            onValueChange.Invoke(value);
        }
    }
}
