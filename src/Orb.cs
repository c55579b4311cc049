/*
 * Holds an orb's element, its cell link and its combo flag, and swaps between the selected
 * material and the material cached at Start. Combos set the flag, and Spell.Init clears it through
 * EndCombo.
 */
using UnityEngine;

public class Orb : MonoBehaviour
{
    public Element element;
    public Material selectedMaterial;
    internal bool selected;
    internal bool comboActivated = false;
    internal Cell cell;

    private Material defaultMaterial;
    void Start()
    {
        this.defaultMaterial = GetComponent<MeshRenderer>().material;
    }

    void Update()
    {
        
    }

    internal void SetSelected(bool selected)
    {
        this.selected = selected;
        if (selected)
            GetComponent<MeshRenderer>().material = selectedMaterial;
        else
            GetComponent<MeshRenderer>().material = defaultMaterial;
    }

    public void ActivateCombo()
    {
        comboActivated = true;
    }

    public void EndCombo()
    {
        this.comboActivated = false;
    }
}
