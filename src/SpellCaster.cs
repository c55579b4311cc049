/*
 * Runs the spell phase as a coroutine. It casts each ready combo a quarter second apart and waits
 * one second. It then cleans and removes every combo from the grid and fires "next".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpellCaster : MonoBehaviour
{
    public Animator animator;
    public GridSystem grid;

    public void CastSpells()
    {
        StartCoroutine("CastSpellsCoroutine");
    }

    IEnumerator CastSpellsCoroutine()
    {
        var comboList = grid.comboReady;
        for (int i = comboList.Count - 1; i >= 0; i--)
        {
            // spell animation
            comboList[i].CastSpell();
            yield return new WaitForSeconds(0.25f);
        }

        // spell ended, no animation
        yield return new WaitForSeconds(1f);

        // Runs backward because RemoveCombo deletes each combo from this same list.
        for (int i = comboList.Count - 1; i >= 0; i--)
        {
            Combo combo = comboList[i];
            combo.CleanSpell();
            grid.RemoveCombo(combo);
        }

        this.animator.SetTrigger("next");
    }
}
