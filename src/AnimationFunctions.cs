/*
 * Relays a call to SetVisuals so it activates the proper hand implement.
 */
using UnityEngine;

public class AnimationFunctions : MonoBehaviour
{

    public void ActivateHandObject()
    {
        SetVisuals.GetInstance().ActivateProperHandImplement();
    }
}
