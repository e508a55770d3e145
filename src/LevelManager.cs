using UnityEngine;

/// <summary>
/// One per scene; the level locks and unlocks the player's input through InputAllowed.
/// </summary>
public class LevelManager : MonoBehaviour
{
    public static LevelManager Instance { get; private set; }
    public bool InputAllowed = true;

    void Awake()
    {
        Instance = this;
    }
}
