/*
 * Copies the action and turn counters into their text labels on every fixed step, so the labels
 * follow any change.
 */
using TALVADOR;
using TMPro;
using UnityEngine;

public class GameUI : MonoBehaviour
{
    public IntVariable actionsLeft;
    public TextMeshProUGUI actionsLeftTxt;

    public IntVariable turn;
    public TextMeshProUGUI turnTxt;

    void Start()
    {
        
    }

    void FixedUpdate()
    {
        actionsLeftTxt.SetText(actionsLeft.Value.ToString());
        turnTxt.SetText(turn.Value.ToString());
    }
}
