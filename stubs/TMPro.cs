// Stand-in for TextMeshPro, written from what the game's scripts call: a text that keeps what is set.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;

        public void SetText(string text) => this.text = text;
    }
}
