/*
 * Holds a scene-persistent singleton table of translated strings, loaded from a Resources text
 * file of key=value lines. Other scripts read entries from t by key, and Awake asks GameGlobal to
 * choose and load the language.
 */
using System.Collections.Generic;
using UnityEngine;

public class Lang : MonoBehaviour
{
    static Lang _instance;
    public Dictionary<string, string> t;

    public static Lang instance
    {
        get
        {
            if (_instance != null) return _instance;
            // Adding the component runs Awake, which stores _instance, so later calls return this
            // same object.
            return new GameObject("(singleton) Lang")
                .AddComponent<Lang>();
        }
    }

    void Awake()
    {
        if (_instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
            GameGlobal.instance.loadLanguage();
        }
    }

    public void loadLang(string lang)
    {
        t = new Dictionary<string, string>();
        TextAsset file = Resources.Load("locales/lang_" + lang) as TextAsset;
        string[] lines = file.text.Split("\n"[0]);
        foreach (string line in lines)
        {
            // For example, the line "title = Hello|World" gives key "title" and value "Hello"
            // newline "World". Lines without '=' are skipped, text after a second '=' is dropped,
            // and a repeated key makes Add throw.
            string[] split = line.Split("="[0]);
            if (split.Length > 1)
            {
                t.Add(split[0].Trim(), split[1].Trim().Replace("|", "\n"));
            }
        }
    }
}
