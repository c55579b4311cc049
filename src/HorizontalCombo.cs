using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Spell/HorizontalCombo")]
public class HorizontalCombo: ScriptableObject
{
    public int alignCount = 3;
    public Element type;
    public Spell spell;

    /// <summary>
    /// Scans each line from the right edge until the first empty cell, returning every run of
    /// alignCount matching orbs not already in a combo.
    /// </summary>
    public List<Combo> FindCombo(Cell[,] cells)
    {
        List<Combo> combos = new List<Combo>();

        for (int y = 0; y < cells.GetLength(1); y++)
        {
            int currentAlign = 0;
            List<Cell> currentCells = new List<Cell>();

            for (int x = cells.GetLength(0) - 1; x >= 0 ; x--)
            {
                Cell cell = cells[x, y];
                if (cell.orb == null)
                    break;

                // si l'orb est de ce type et pas déjà dans un combo
                if (!cell.orb.comboActivated && cell.orb.element == type)
                {
                    currentAlign++;
                    currentCells.Add(cell);

                    // Si le nombre d'orb a la suite est suffisant on rajoute le combo a la list
                    if (currentAlign == alignCount)
                    {
                        // A full run becomes a combo and counting restarts; with alignCount 3,
                        // five matching orbs give one combo and two left over.
                        combos.Add(new Combo(currentCells, this.spell));
                        currentCells = new List<Cell>();
                        currentAlign = 0;
                    }
                }
                else 
                {
                    currentAlign = 0;
                    currentCells.Clear();
                }
            }

                
        }
        return combos;
    }
    
}
