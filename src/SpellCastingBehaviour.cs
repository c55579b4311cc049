/*
 * Entering its animator state starts the SpellCaster on the animator's GameObject.
 */
using UnityEngine;

public class SpellCastingBehaviour : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.GetComponent<SpellCaster>().CastSpells();
    }

}
