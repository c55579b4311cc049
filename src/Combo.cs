/*
 * Groups the cells of one match with its spell prefab. CastSpell must run before CleanSpell,
 * because it creates the spell and collects the orbs that CleanSpell hands back to the grid.
 */
using System.Collections.Generic;
using UnityEngine;

public class Combo 
{
    public List<Cell> cells;
    public Spell spellPrefab;

    Spell spell;

    List<Orb> orbs;

    public Combo(List<Cell> cells, Spell spell)
    {
        this.cells = cells;
        this.spellPrefab = spell;
    }

    public void ActivateCombo()
    {
        foreach (var cell in this.cells)
        {
            cell.ActivateCombo();
        }
    }

    public void CastSpell()
    {
        this.spell = GameObject.Instantiate(spellPrefab, Vector3.zero, Quaternion.identity);
        this.orbs = new List<Orb>();

        cells.ForEach((cell) => 
        {
            this.orbs.Add(cell.orb);
        });

        this.spell.Init(this.orbs);
    }

    public void CleanSpell()
    {
        GridSystem grid = GameObject.Find("OrbGrid").GetComponent<GridSystem>();

        // Orbs are reparented first because destroying the spell also destroys its children.
        orbs.ForEach((orb) => { orb.transform.SetParent(grid.transform); });
        GameObject.Destroy(this.spell.gameObject);
    }


}
