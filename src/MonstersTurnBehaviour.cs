/*
 * On entering its animator state, spawns one monster, advances all of them including the new one,
 * and fires "next" at once.
 */
using TALVADOR;
using UnityEngine;

public class MonstersTurnBehaviour : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        MonstersGrid monstersGrid = animator.GetComponent<MonstersGrid>();
        monstersGrid.Spawn();
        monstersGrid.Move();

        animator.SetTrigger("next");
    }


}
