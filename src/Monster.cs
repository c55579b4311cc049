/*
 * Glides each frame toward a target set by MonstersGrid and snaps onto it once within 0.001. When
 * a 2D trigger on an orb's hierarchy touches it, it leaves that grid's list and is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class Monster : MonoBehaviour
{
    internal Vector3 target;
    public float speed;
    internal MonstersGrid monstersGrid;

    void Start()
    {
        
    }

    void Update()
    {
        if (transform.localPosition != target)
        {
            // Move our position a step closer a target.
            var step = this.speed * Time.deltaTime; // calculate distance to move
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, step);
            if(Vector3.Distance(transform.localPosition, target) < 0.001f)
            {
                transform.localPosition = target;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponentInParent<Orb>() != null)
        {
            // Unregistered first so the grid's list does not keep the destroyed monster.
            monstersGrid.Remove(this);
            GameObject.Destroy(this.gameObject);
        }
    }
}
