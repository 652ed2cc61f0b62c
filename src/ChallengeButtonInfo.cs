using UnityEngine;

/// <summary>
/// The level a challenge button loads, and the manager that loads it.
/// </summary>
public class ChallengeButtonInfo : MonoBehaviour
{
    public challengesLevelManager lvlManager;
    public int levelToLoad;
}
