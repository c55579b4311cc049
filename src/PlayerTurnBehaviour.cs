/*
 * Starts a player turn on entering its animator state: it frees the cursor, resets the actions,
 * adds one to the turn counter and copies the actions left into the animator. Leaving the state
 * locks and hides the cursor again.
 */
using TALVADOR;
using UnityEngine;

public class PlayerTurnBehaviour : StateMachineBehaviour
{
    public IntVariable actionsLeft;
    public IntVariable turn;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        actionsLeft.Reset();
        turn.Add(1);
        animator.SetInteger("actionsLeft", actionsLeft.Value);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }
}
