using UnityEngine;

namespace TALVADOR
{
    /// <summary>
    /// An int shared as an asset; Reset goes back to the value that the asset starts with.
    /// </summary>
    [CreateAssetMenu(menuName = "Variables/Int")]
    public class IntVariable : ScriptableObject
    {
        public int InitialValue;
        public int Value;

        public void Add(int amount)
        {
            this.Value += amount;
        }

        public void Reset()
        {
            this.Value = this.InitialValue;
        }
    }
}
