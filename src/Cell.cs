/*
 * Represents one grid slot. It mirrors the shared show-grid flag onto its background and
 * highlights on hover. Clicks go to GridSystem: the first selects this cell's orb, and the next
 * moves the selected orb to this cell's line.
 */
using TALVADOR;
using UnityEngine;

public class Cell : MonoBehaviour
{
    public BooleanVariable showGrid;
    public BooleanVariable orbSelected;
    public GameObject background;
    public GameObject selectedBackground;
    public Orb orb;
    /// <summary>
    /// Set by GridSystem.CreateCell when the cell is built.
    /// </summary>
    [HideInInspector] public GridSystem grid;

    bool selected = false;
    void Start()
    {
        
    }

    void FixedUpdate()
    {
        if (showGrid.Value != background.activeSelf)
        {
            background.SetActive(showGrid.Value);
        }
    }

    private void OnMouseEnter()
    {
        if(!orbSelected.Value)
            selectedBackground.SetActive(true);
    }

    private void OnMouseExit()
    {
        // Keeps the highlight of the cell holding the selected orb; RemoveOrbOnLine clears it
        // through SetSelected(false).
        if(!selected)
            selectedBackground.SetActive(false);
    }

    private void OnMouseDown()
    {
        // Orbs already flagged by a combo cannot be picked.
        if(!orbSelected.Value && orb != null && !orb.comboActivated)
        {
            // sélectionner un orb
            SetSelected(true);
            grid.SelectOrb(orb);
        }
        else if(orbSelected.Value)
        {
            // déplacer un orb sur la ligne
            grid.MoveOrb(this);
        }
    }

    public void SetSelected(bool selected)
    {
        this.selected = selected;
        selectedBackground.SetActive(selected);
    }

    public void ActivateCombo()
    {
        orb.ActivateCombo();
    }
}
