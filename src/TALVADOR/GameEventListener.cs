using UnityEngine;
using UnityEngine.Events;

namespace TALVADOR
{
    /// <summary>
    /// Answers its GameEvent with the response set in the scene, while it is enabled.
    /// </summary>
    public class GameEventListener : MonoBehaviour
    {
        public GameEvent Event;
        public UnityEvent Response;

        private void OnEnable()
        {
            Event.RegisterListener(this);
        }

        private void OnDisable()
        {
            Event.UnregisterListener(this);
        }

        public void OnEventRaised()
        {
            Response.Invoke();
        }
    }
}
