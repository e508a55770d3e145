/*
 * Base for ability assets; Attach adds the ability to a car and returns it.
 */
using UnityEngine;

public abstract class SO_CarAbility : ScriptableObject
{
    public abstract ICarAbility Attach(GameObject carObject, Rigidbody rb);
}
