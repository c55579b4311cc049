using UnityEngine;

namespace TALVADOR
{
    /// <summary>
    /// A bool shared as an asset, so every script holding it reads the same value.
    /// </summary>
    [CreateAssetMenu(menuName = "Variables/Boolean")]
    public class BooleanVariable : ScriptableObject
    {
        public bool Value;

        public void SetValue(bool value)
        {
            this.Value = value;
        }

        public void Toggle()
        {
            this.Value = !this.Value;
        }
    }
}
