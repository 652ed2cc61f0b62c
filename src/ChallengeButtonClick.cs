/*
 * Pressing the pointer on this object loads a level through the attached ChallengeButtonInfo's
 * level manager.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ChallengeButtonInfo))]
public class ChallengeButtonClick : EventTrigger
{
    public override void OnPointerDown(PointerEventData data)
    {
        ChallengeButtonInfo cBI = GetComponent<ChallengeButtonInfo>();
        // The name is "Level" followed by levelToLoad, so a levelToLoad of 3 gives "Level3".
        cBI.lvlManager.LoadLevelByName("Level" + cBI.levelToLoad);
    }
}
