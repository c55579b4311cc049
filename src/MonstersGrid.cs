/*
 * Tracks the monsters of the lane. Spawn adds one at column width + 1 on a random row, and Move
 * shifts every target one column left, firing GameOver for any target below x = 0. Monsters walk
 * to their targets on their own and call Remove when an orb hits them.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonstersGrid : MonoBehaviour
{
    public Vector3 offset;

    [Header("Grid parameters")]
    public int width = 6;   // number of x cell
    public int height = 10; // number of y cell

    [Header("Prefabs")]
    public Monster monsterPrefab;

    List<Monster> monsters = new List<Monster>();

    public Animator animator;

    void Start()
    {
        
    }

    internal void Spawn()
    {
        // generate a monster on a free spot on x = width + 1
        Monster newMonster = GameObject.Instantiate(monsterPrefab, this.transform.position, Quaternion.identity, this.transform);

        // Redraws the row until no tracked monster sits at exactly that local position; the int
        // Random.Range excludes height, so rows run 0..height-1.
        bool ok = false;
        while (!ok)
        {
            ok = true;

            newMonster.transform.localPosition = new Vector3(width + 1, Random.Range(0, height));

            // check if no other monsters at the same position
            monsters.ForEach((monster) =>
            {
                if (monster.transform.localPosition == newMonster.transform.localPosition)
                    ok = false;
            });
        }
        
        // The target starts at the spawn point, so the monster stays put until Move runs.
        newMonster.target = newMonster.transform.localPosition;
        newMonster.monstersGrid = this;
        monsters.Add(newMonster);
    }

    internal void Remove(Monster monster)
    {
        monsters.Remove(monster);
    }

    internal void Move()
    {
        monsters.ForEach((monster) => 
        {
            monster.target += Vector3.left;

            // E.g. a target at x = 0 becomes -1 here; the trigger fires once for each such
            // monster.
            if (monster.target.x < 0)
            {
                this.animator.SetTrigger("GameOver");
            }
        });
    }

    void Update()
    {
        
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(1, 1, 0, 1f);
        Vector3 yAxes = Vector3.up * height;
        Vector3 xAxes = Vector3.right * width;

        Gizmos.DrawLine(transform.position- offset, transform.position + yAxes- offset);
        Gizmos.DrawLine(transform.position + xAxes- offset, transform.position + xAxes + yAxes- offset);
       
    }
}
