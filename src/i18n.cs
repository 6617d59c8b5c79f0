/*
 * Provides translated strings and per-key text scales to the game, read from an XML resource named
 * after the current language. LoadXml resolves the static Language (saved preference first, then
 * system language) and builds the dictionaries. Start and the lazy i accessor both trigger that
 * load before any lookup. The t overloads, TranslateGameObject and TranslateScene then replace
 * mesh text whose current text or given key is a known key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Xml.Linq;
using TMPro;
using UnityEngine.UI;

public class i18n : MonoBehaviour
{
    public enum SupportedLanguages { Spanish, English, Dutch, Unknown}

    /// <summary>
    /// Static, so it is shared by every instance and persists across scene loads; Unknown means not
    /// yet resolved.
    /// </summary>
    public static SupportedLanguages Language = SupportedLanguages.Unknown;

    private static i18n _Instance = null;

    /// <summary>
    /// Lazily finds the scene's instance and loads its XML if that has not happened yet; logs an
    /// error and returns null when no instance exists.
    /// </summary>
    public static i18n i
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<i18n>();
                if (_Instance == null)
                {
                    Debug.LogError("Can't find i18n instance, impossible to translate");
                }
                else if (_Instance.strings == null)
                {
                    _Instance.LoadXml();
                }
            }
            return _Instance;
        }
    }

    /// <summary>
    /// An already resolved Language wins; otherwise the system language is checked, and a supported
    /// one is also stored in Language.
    /// </summary>
    public static string GetLanguageCode()
    {
        switch (Language)
        {
            case SupportedLanguages.Dutch:
                return "nz";
            case SupportedLanguages.English:
                return "en";
            case SupportedLanguages.Spanish:
                return "es";
        }
        switch (Application.systemLanguage)
        {
            case SystemLanguage.English:
                Language = SupportedLanguages.English;
                return "en";
            case SystemLanguage.Spanish:
                Language = SupportedLanguages.Spanish;
                return "es";
            case SystemLanguage.Dutch:
                Language = SupportedLanguages.Dutch;
                return "nz";
            // An unsupported system language yields "en" but leaves Language unchanged.
            default:
                return "en";
        }
    }

    private Dictionary<string, string> strings;
    private Dictionary<string, float> scales;

    /// <summary>
    /// Loads first so that TranslateScene finds the dictionaries filled.
    /// </summary>
    void Start()
	{
	    if (strings == null)
	    {
	        LoadXml();
	    }
		if (!Scene.IsSceneWithManualTranslation())
		{
			TranslateScene();
		}
	}

    /// <summary>
    /// Language is only re-resolved while strings is null; once loaded, later calls (as from
    /// SwitchTo) skip straight to rebuilding both dictionaries for the current Language.
    /// </summary>
    private void LoadXml()
    {
        if (strings == null)
        {
            // Enum.IsDefined on a string matches a member name exactly, so only a saved value such
            // as "English" is accepted.
            if (PlayerPrefs.GetString("Language", null) != null &&
                Enum.IsDefined(typeof (SupportedLanguages), PlayerPrefs.GetString("Language")))
            {
                Language =
                    (SupportedLanguages)
                    Enum.Parse(typeof (SupportedLanguages), PlayerPrefs.GetString("Language"));
            }
            else
            {
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.English:
                        Language = SupportedLanguages.English;
                        break;
                    case SystemLanguage.Spanish:
                        Language = SupportedLanguages.Spanish;
                        break;
                    case SystemLanguage.Dutch:
                        Language = SupportedLanguages.Dutch;
                        break;

                    // An unsupported system language opens the chooser, unless it is already open, and
                    // returns before the dictionaries are built, so strings and scales stay null.
                    default:
                        if (Application.loadedLevelName != "ChooseControls")
                            SceneManager.LoadScene("ChooseControls");
                        return;
                }
            }
        }

        // Add strings
        strings = new Dictionary<string, string>();
        scales = new Dictionary<string, float>();

        // Each string element needs a key attribute; its inner text becomes the translation.
        foreach (XElement node in XDocument.Parse(Resources.Load<TextAsset>("XML/" + Language.ToString()).text).Descendants("string"))
        {
            // On a duplicate key the first entry is kept and a warning is logged.
            if (!strings.ContainsKey(node.Attribute("key").Value))
            {
                strings.Add(node.Attribute("key").Value, node.Value);
            }
            else
            {
                Debug.LogWarning("Key " + node.Attribute("key").Value + " already exists");
            }
            // The scale is parsed with the invariant culture, so "1.5" reads as 1.5 on any system
            // locale; like the string, only the first scale for a key is kept.
            if (node.Attribute("scale") != null && !scales.ContainsKey(node.Attribute("key").Value))
            {
                scales.Add(node.Attribute("key").Value, Convert.ToSingle(node.Attribute("scale").Value, CultureInfo.InvariantCulture));
            }
        }

    }

    /// <summary>
    /// Falls back to returning the key itself when it is unknown or nothing is loaded.
    /// </summary>
    public string t(string key, bool logWarning = true)
    {
        if (strings != null && strings.ContainsKey(key))
        {
            return strings[key];
        }
        return key;
    }

    /// <summary>
    /// Uses the mesh's current text as the lookup key.
    /// </summary>
    public void t(TextMeshPro mesh, bool logWarning = true)
    {
        t(mesh, mesh.text, logWarning);
    }

    public void t(TextMeshPro mesh, string key, bool logWarning = true)
    {
        if (scales == null)
        {
            // Early exit because input initializes before i18n
            return;
        }
        // Only the text is replaced here; scales are not applied to TextMeshPro.
        if (strings.ContainsKey(key))
        {
            mesh.text = strings[key];
        }
    }

    public void t(TextMesh mesh, bool logWarning = true)
    {
        t(mesh, mesh.text, logWarning);
    }

    public void t(TextMesh mesh, string key, bool logWarning = true)
    {
        if (scales == null)
        {
            // Early exit because input initializes before i18n
            return;
        }
        // The scale multiplies the existing local scale, e.g. 0.8 turns (1,1,1) into
        // (0.8,0.8,0.8); each call multiplies again.
        if (scales.ContainsKey(key))
        {
            mesh.transform.localScale *= scales[key];
        }
        if (strings.ContainsKey(key))
        {
            mesh.text = strings[key];
        }
    }

    /// <summary>
    /// Passing true includes inactive children.
    /// </summary>
    public void TranslateGameObject(GameObject o)
    {
        TextMeshPro[] textMeshPros = o.GetComponentsInChildren<TextMeshPro>(true);
        for (int i = 0; i < textMeshPros.Length; i++)
        {
            t(textMeshPros[i], false);
        }

        TextMesh[] textMeshes = o.GetComponentsInChildren<TextMesh>(true);
        for (int i = 0; i < textMeshes.Length; i++)
        {
            t(textMeshes[i], false);
        }
    }

    /// <summary>
    /// FindObjectsOfType returns only active objects, unlike TranslateGameObject.
    /// </summary>
    public void TranslateScene(bool logWarnings = false)
    {
        TextMeshPro[] textMeshPros = FindObjectsOfType<TextMeshPro>();
        for (int i = 0; i < textMeshPros.Length; i++)
        {
            t(textMeshPros[i], logWarnings);
        }

        TextMesh[] textMeshes = FindObjectsOfType<TextMesh>();
        for (int i = 0; i < textMeshes.Length; i++)
        {
            t(textMeshes[i], logWarnings);
        }
    }

    /// <summary>
    /// Saves the chosen language to PlayerPrefs so the next LoadXml with empty dictionaries picks
    /// it up.
    /// </summary>
    public void SwitchTo(string Language)
    {
        if (Enum.IsDefined(typeof (SupportedLanguages), Language))
        {
            i18n.Language = (SupportedLanguages)Enum.Parse(typeof(SupportedLanguages), Language);
            PlayerPrefs.SetString("Language", i18n.Language.ToString());
            LoadXml();
        }
        else
        {
            // A name that matches no enum member sends the player to the chooser scene instead.
            SceneManager.LoadScene("ChooseControls");
        }
    }
}
