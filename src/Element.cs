/*
 * Asset naming an element type; combo searches compare these by reference.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Element")]
public class Element : ScriptableObject
{
    public string element;
}
