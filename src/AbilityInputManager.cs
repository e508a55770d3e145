/*
 * Routes player input to up to three car abilities given through SetUp. For each non-null slot,
 * pressing its button starts the ability when LevelManager allows input, and releasing it cancels
 * the ability. Slots one and two read the Special1 and Special2 buttons, and slot three reads the
 * Left Control key. Until SetUp supplies them, a null slot one or three logs a message every
 * frame.
 */
using UnityEngine;

public class AbilityInputManager : MonoBehaviour
{
    ICarAbility ability1;
    ICarAbility ability2;
    ICarAbility ability3;

    /// <summary>
    /// Any slot may be null; Update skips a null slot instead of failing.
    /// </summary>
    public void SetUp(ICarAbility pAbility1, ICarAbility pAbility2, ICarAbility pAbility3)
    {
        ability1 = pAbility1;
        ability2 = pAbility2;
        ability3 = pAbility3;
    }

    void Update()
    {
        // While input is locked nothing starts, but a release still cancels so a held ability
        // does not outlast its button.
        var inputAllowed = LevelManager.Instance.InputAllowed;
        if (ability1 != null)
        {
            if (inputAllowed && Input.GetButtonDown("Special1"))
            {
                ability1.StartAbility();
            }
            if (Input.GetButtonUp("Special1"))
            {
                ability1.CancelAbility();
            }
        }
        else
        {
            Debug.Log("Ability 1 is null");
        }
        if (ability2 != null)
        {
            if (inputAllowed && Input.GetButtonDown("Special2"))
            {
                ability2.StartAbility();
            }
            if (Input.GetButtonUp("Special2"))
            {
                ability2.CancelAbility();
            }
        }
        if (ability3 != null)
        {
            if (inputAllowed && Input.GetKeyDown(KeyCode.LeftControl))
            {
                Debug.Log("Ability 3 pressed");
                ability3.StartAbility();
            }
            if (Input.GetKeyUp(KeyCode.LeftControl))
            {
                ability3.CancelAbility();
            }
        }
        else
        {
            Debug.Log("Ability 3 is null");
        }

    }
}
