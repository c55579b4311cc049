/*
 * Owns the orb board, a width by height array of cells in which the orbs of each line are packed
 * against x = width - 1. Orbs enter a line at its rightmost free spot, and removing one slides the
 * orbs to its left one step right. Clicks arrive as SelectOrb and then MoveOrb. A move that
 * changes cell runs every HorizontalCombo search, queues the combos in comboReady and spends one
 * action. Orbs used by combos wait in usedOrbs until RespawnOrbs places them again.
 */
using TALVADOR;
using System.Collections.Generic;
using UnityEngine;

public class GridSystem : MonoBehaviour
{
    [Header("Prefabs")]
    public Cell cellPrefab;
    public Orb[] orbPrefabs;

    [Header("Grid parameters")]
    public int width = 6;   // number of x cell
    public int height = 10; // number of y cell
    public int orbsCountByType = 10;

    [Header("Externals data")]
    public BooleanVariable isOrbSelected;
    public IntVariable actionsLeft;
    public Animator animator;

    [Header("Combos")]
    public HorizontalCombo[] horizontalCombos;

    /// <summary>
    /// Indexed [x, y]; a cell's line is read back from its local y position, so that position must
    /// equal its index.
    /// </summary>
    internal Cell[,] cells;
    public List<Combo> comboReady = new List<Combo>();
    internal List<Orb> usedOrbs = new List<Orb>();
    internal Orb selectedOrb;

    void Awake()
    {
        this.cells = new Cell[width, height];
        Cell[] childCells = GetComponentsInChildren<Cell>();

        // Children fill the array x-major: child i goes to (i / height, i % height), e.g. with
        // height 10 child 23 fills cells[2, 3]. The hierarchy must list cells in that order and
        // hold at least width * height of them.
        for (int x = 0, i = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++, i++)
            {
                this.cells[x, y] = childCells[i];
            }
        }

    }

    public void CreateGrid()
    {
        Cell[] childCells = GetComponentsInChildren<Cell>();

        foreach(var cell in childCells)
        {
            DestroyImmediate(cell.gameObject);
        }

        for (int x = 0, i = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++, i++)
            {
                CreateCell(x, y, i++);
            }
        }
    }

    void Start()
    {
        // init orbs position
        for (int orbIndex = 0; orbIndex < this.orbsCountByType; orbIndex++)
        {
            foreach (var orbTypePrefab in orbPrefabs)
            {
                Orb orb = GameObject.Instantiate(orbTypePrefab);
                orb.gameObject.SetActive(false);
                orb.transform.SetParent(this.transform, false);
                usedOrbs.Add(orb);
            }
        }

        this.RespawnOrbs();

        this.usedOrbs.Clear();
        // The counter is reset after the initial deal, whose RespawnOrbs call also decremented it.
        this.actionsLeft.Reset();
    }


    public void RespawnOrbs()
    {
        if (this.usedOrbs.Count == 0)
            return;

        for (int i = usedOrbs.Count - 1; i >=0; i--)
        {
            Orb orb = this.usedOrbs[i];
            this.usedOrbs.RemoveAt(i);

            // choose a line
            int y = -1;
            // A line can take an orb only while its leftmost cell is empty, since orbs pack from
            // the right; the loop redraws until such a line comes up.
            while (y == -1)
            {
                y = UnityEngine.Random.Range(0, height);
                if (cells[0, y].orb != null)
                {
                    y = -1;
                }
            }

            this.AddOrbOnLine(orb, y);

            orb.gameObject.SetActive(true);
        }

        this.actionsLeft.Add(-1);
        this.animator.SetInteger("actionsLeft", this.actionsLeft.Value);
    }

    /// <summary>
    /// Expects a free spot on line y; callers make sure of it by checking cells[0, y] or by first
    /// freeing a spot on that line.
    /// </summary>
    void AddOrbOnLine(Orb orb, int y)
    {
        // move the orb to the start
        orb.transform.localPosition = new Vector3(-1, y, 0);

        // find the next spot in this line
        int spot = this.FindNextX(y);

        // set the orb to this cell
        orb.transform.localPosition = new Vector3(spot, y, 0f);
        Cell cell = cells[spot, y];
        cell.orb = orb;
        orb.cell = cell;
    }

    void RemoveOrbOnLine(Orb orb)
    {
        Cell cell = orb.cell;
        cell.SetSelected(false);
        cell.orb = null;
        orb.SetSelected(false);
        int y = (int)cell.transform.localPosition.y;
        // move 
        for (int x = width - 1; x >= 0; x--)
        {
            // One right-to-left pass closes the gap: removing the orb at x = 3 from orbs at 5..1
            // moves 2 into 3, then 1 into 2, leaving 0 free.
            Cell currentCell = cells[x, y];

            // '&& currentCell.orb == null' : sécurité car je pense qu'il y a un bug de slide a l'initialisation... ça corrige le probléme de position des orbs...
            if (x != 0 && currentCell.orb == null && cells[x - 1, y].orb != null)
            {
                currentCell.orb = cells[x - 1, y].orb;
                currentCell.orb.transform.localPosition = new Vector3(x, y, 0f);
                currentCell.orb.cell = currentCell;
                cells[x - 1, y].orb = null;
            }
        }
    }

    /// <summary>
    /// Returns the rightmost empty x on line y, e.g. orbs at 5 and 4 give 3, and -1 on a full line.
    /// </summary>
    int FindNextX(int y)
    {
        for (int x = width - 1; x >= 0; x--)
        {
            if (this.cells[x, y].orb == null)
                return x;
        }

        // not found
        return -1;
    }

    void Update()
    {
    }

    private void OnDrawGizmosSelected()
    {
        
    }
    
    private void FixedUpdate()
    {
        // While an orb is selected, the selected orb itself is moved to preview where it would
        // land on the line under the mouse.
        if(isOrbSelected.Value && selectedOrb != null)
        {
            RaycastHit hit;
            if(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 10f))
            {
                Transform cell = hit.transform;
                PlaceOrbPreviewOnLine(cell, selectedOrb);
            }
        }
    }

    /// <summary>
    /// place l'orb a la position next libre sur la ligne
    /// </summary>
    /// <param name="cell"></param>
    /// <param name="orbPreview"></param>
    void PlaceOrbPreviewOnLine(Transform cell, Orb orbPreview)
    {
        int y = (int)cell.localPosition.y;
        int spot = FindNextX(y);

        // si on est pas au bout et que l'orb est sur cette ligne, elle glisse d'un cran a droite
        if(spot < width-1 && (int)orbPreview.cell.transform.localPosition.y == y)
        {
            // On the orb's own line its cell still counts as taken: with orbs at 5, 4, 3 and the
            // selected one at 3, FindNextX gives 2 and the preview shows 3, where it lands after
            // removal.
            spot += 1;
        }

        orbPreview.transform.localPosition = new Vector3(spot, y, 0);
    }
    
    void CreateCell(int x, int y, int i)
    {
        Cell cell = Instantiate(cellPrefab, this.transform.position + new Vector3(x, y, 0), Quaternion.identity, this.transform);
        cell.grid = this;
    }


    public void SelectOrb(Orb orb)
    {
        this.isOrbSelected.SetValue(true);
        selectedOrb = orb;
        orb.SetSelected(true);
    }

    public void MoveOrb(Cell targetCell)
    {
        int cellY = (int)targetCell.transform.localPosition.y;
        int orbY = (int)selectedOrb.cell.transform.localPosition.y;

        // Another line must have a free spot; on a full line the method returns and the orb stays
        // selected.
        if (cellY != orbY)
        {
            // if the destination line is not empty, can't move the orb
            if (cells[0, cellY].orb != null)
                return;
        }

        Cell oldCell = selectedOrb.cell;
        RemoveOrbOnLine(selectedOrb);
        AddOrbOnLine(selectedOrb, cellY);
        // The same cell means no real move, e.g. the orb was already leftmost on its own line, so
        // no combo search runs and no action is spent.
        if(oldCell != selectedOrb.cell)
        {
            foreach(var horizontalCombo in horizontalCombos)
            {
                // Each search scans the whole board, and orbs flagged by ActivateCombo are skipped
                // by later searches.
                var combos = horizontalCombo.FindCombo(this.cells);
                foreach (var combo in combos)
                {
                    combo.ActivateCombo();
                    this.comboReady.Add(combo);
                }
            }

            this.actionsLeft.Add(-1);
            this.animator.SetInteger("actionsLeft", this.actionsLeft.Value);
        }

        this.selectedOrb = null;
        this.isOrbSelected.SetValue(false); 
    }

    public void RemoveCombo(Combo combo)
    {
        // FindCombo stores cells right to left, so this loop removes the leftmost orb first. Each
        // slide then only moves orbs from outside the combo into cells already handled.
        for (int i = combo.cells.Count-1; i >= 0; i--)
        {
            Cell cell = combo.cells[i];
            Orb orb = cell.orb;

            // Queued for the next RespawnOrbs.
            this.usedOrbs.Add(orb);
            this.RemoveOrbOnLine(orb);
            orb.gameObject.SetActive(false);
        }
        comboReady.Remove(combo);
    }
}
