using System.Collections.Generic;
using UnityEngine;

namespace TALVADOR
{
    /// <summary>
    /// An event shared as an asset: raising it calls every listener enabled in the scene.
    /// </summary>
    [CreateAssetMenu(menuName = "Events/GameEvent")]
    public class GameEvent : ScriptableObject
    {
        List<GameEventListener> listeners = new List<GameEventListener>();

        public void Raise()
        {
            // Backwards, so a listener may unregister while answering.
            for (int i = listeners.Count - 1; i >= 0; i--)
            {
                listeners[i].OnEventRaised();
            }
        }

        public void RegisterListener(GameEventListener listener)
        {
            listeners.Add(listener);
        }

        public void UnregisterListener(GameEventListener listener)
        {
            listeners.Remove(listener);
        }
    }
}
