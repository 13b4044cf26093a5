using UnityEngine;

public class QuestRewardDisplay : MonoBehaviour
{
    public static void UsedCombo() { }
    public static void UsedPowerup() { }
    public void SubmitWin() { }
    public void SubmitLoss() { }
    public void SubmitDraw() { }
    public void SubmitBoughtBoosterPackEvent(int count) { }
}
