/*
 * Animates a cast combo. Init clears each orb's combo flag and parents the orbs to the spell, with
 * the first orb as gathering point. Update pulls the others into it and hides them on arrival,
 * then slides the spell and the first orb to the right.
 */
using System.Collections.Generic;
using UnityEngine;

public class Spell : MonoBehaviour
{
    public List<Orb> orbs;

    public float speed;

    Transform firstTarget;

    void Start()
    {
    }

    public void Init(List<Orb> orbs)
    {
        this.orbs = orbs;
        orbs.ForEach((orb) =>
        {
            if (orb != null)
            {
                orb.EndCombo();
                orb.transform.SetParent(this.transform);
            }
            else
            {
                Debug.Log("orb null??");
            }
        });
        // Update reads orbs[1], so the list needs at least two orbs.
        this.firstTarget = orbs[0].transform;
    }

    void Update()
    {
        // if combo is on orb move them toward to the first one
        if (firstTarget != null)
        {
            var step = speed * Time.deltaTime; // calculate distance to move

            for (int i = 1; i < orbs.Count; i++)
            {
                // Orb i moves i times the step per frame, so orbs further down the list move
                // faster.
                orbs[i].transform.position = Vector3.MoveTowards(orbs[i].transform.position, firstTarget.position, step * i);
            }

            if (Vector3.Distance(orbs[1].transform.position, firstTarget.position) < 0.001f)
            {
                firstTarget = null;
                for (int i = 1; i < orbs.Count; i++)
                {
                    orbs[i].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // if combo is on just move the first one
            var step = speed * Time.deltaTime; // calculate distance to move
            // Moves at most 5 × speed × deltaTime per frame, e.g. speed 2 at 0.02 s gives 0.2
            // units.
            transform.position = Vector3.MoveTowards(transform.position, transform.position + Vector3.right * speed, step * 5);
        }


    }


}
