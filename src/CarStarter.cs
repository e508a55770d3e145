/*
 * Builds a car's abilities from up to three ability assets. Each non-null asset attaches its
 * component to the AbilityInputManager's GameObject, and the results are passed to SetUp in slot
 * order. This runs on Start only when _setupOnStart is set.
 */
using UnityEngine;

public class CarStarter : MonoBehaviour
{
    [SerializeField]
    AbilityInputManager carObject;
    [SerializeField]
    Rigidbody carBody;
    [SerializeField]
    [Tooltip("Space")]
    SO_CarAbility ability1;
    [SerializeField]
    [Tooltip("Left Shift")]
    SO_CarAbility ability2;
    [SerializeField]
    [Tooltip("Left Ctrl")]
    SO_CarAbility ability3;

    [SerializeField]
    bool _setupOnStart;

    void Start()
    {
        if (_setupOnStart) SetUpCar();
    }

    public void SetUpCar()
    {
        var ab1 = ability1?.Attach(carObject.gameObject, carBody);
        var ab2 = ability2?.Attach(carObject.gameObject, carBody);
        var ab3 = ability3?.Attach(carObject.gameObject, carBody);

        Debug.Log(ab1);
        carObject.SetUp(ab1, ab2, ab3);

    }
}
