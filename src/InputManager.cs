/*
 * Polls the ShowGrid and RespawnOrbs buttons each frame, toggling the shared grid flag and raising
 * the respawn event once per press.
 */
using TALVADOR;
using UnityEngine;

public class InputManager : MonoBehaviour
{
    [Header("Variables")]
    public BooleanVariable showGrid;

    [Header("Events")]
    public GameEvent respawnOrbs;

    void Start()
    {
        
    }

    void Update()
    {
        if(Input.GetButtonDown("ShowGrid"))
        {
            showGrid.Toggle();
        }
        if(Input.GetButtonDown("RespawnOrbs"))
        {
            respawnOrbs.Raise();
        }
    }
}
