using UnityEngine;
using UnityEngine.UI;

public class TranslateUIText : MonoBehaviour
{
    private string init_text;

    private void Awake()
    {
        Text Text = gameObject.GetComponent<Text>();
        // The label's editor text is the lookup key, kept so fill can be called again after a
        // language change.
        init_text = Text.text;
        fill();
    }

    public void fill()
    {
        Text Text = gameObject.GetComponent<Text>();
        Text.text = Lang.instance.t[init_text];
    }
}
