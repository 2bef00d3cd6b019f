/*
 * Writes GameManager's current round number into the given Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoundNoText : MonoBehaviour {

    public void UpdateRoundNoText(Text roundNoText) {
        roundNoText.text = GameManager.Instance.RoundNumber.ToString();
    }
}
