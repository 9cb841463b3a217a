/*
 * Replaces a UI Text's design-time string with its translation, using that original string as the
 * key into Lang.
 */
using UnityEngine;
using UnityEngine.UI;

public class TranslateUIText : MonoBehaviour
{
    private string initText;

    private void Awake()
    {
        Text text = gameObject.GetComponent<Text>();
        // Keeping the original key lets fill run again later without losing it.
        initText = text.text;
        fill();
    }

    public void fill()
    {
        Text text = gameObject.GetComponent<Text>();
        text.text = Lang.instance.t[initText];
    }
}
