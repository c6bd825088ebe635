// Stand-ins for the asset-store libraries the game's scripts use (not the libraries): TextMesh Pro text,
// Lean Localization, the standard image effects, ProCamera2D, the Kirnu ocean and the 2D Toolkit button.
// Only the members the game's code calls.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace TMPro
{
    /// <summary>
    /// text is a plain field here, so assigning it triggers nothing. In TextMesh Pro it is a
    /// property whose setter marks the text for regeneration.
    /// </summary>
    public class TMP_Text : MonoBehaviour { public string text; }
    public class TextMeshPro : TMP_Text { }
    public class TextMeshProUGUI : TMP_Text { }
}

namespace Lean.Localization
{
    public class LeanLocalization : MonoBehaviour
    {
        /// <summary>
        /// The language is fixed at English and has no setter, unlike Lean Localization, where the
        /// current language can be changed. Phrases are read from a Phrases/&lt;language&gt;.txt
        /// file of name=value lines.
        /// </summary>
        public static string CurrentLanguage { get; } = "English";
        static string loadedLanguage;
        static Dictionary<string, string> phrases;

        public static string GetTranslationText(string phraseName)
        {
            if (phrases == null || loadedLanguage != CurrentLanguage)
            {
                loadedLanguage = CurrentLanguage;
                phrases = new Dictionary<string, string>();
                string path = Path.Combine(AppContext.BaseDirectory, "Phrases", CurrentLanguage + ".txt");
                if (File.Exists(path))
                    foreach (string line in File.ReadAllLines(path))
                    {
                        int i = line.IndexOf('=');
                        if (i > 0) phrases[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim().Replace("\\n", "\n");
                    }
            }
            string text;
            return phraseName != null && phrases.TryGetValue(phraseName, out text) ? text : null;
        }
    }
}

namespace UnityStandardAssets.ImageEffects
{
    public class Bloom : MonoBehaviour { }
    public class BloomOptimized : MonoBehaviour { public float intensity = 0.75f; }
}

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ProCamera2D : MonoBehaviour { }

    // No camera motion here: a shake does nothing.
    public class ProCamera2DShake : MonoBehaviour
    {
        public void ShakeUsingPreset(string presetName) { }
    }
}

namespace Kirnu
{
    public class OceanWaver : MonoBehaviour { public Mesh mesh; }
    public static class OceanCreator
    {
        public static Mesh createOcean() { return new Mesh(); }
    }
}

public class tk2dButton : MonoBehaviour
{
    public GameObject targetObject;
    public string messageName = "";

    void Update()
    {
        Camera cam = Camera.main;
        if (!Input.GetMouseButtonUp(0) || !cam) return;
        RaycastHit hit;
        if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, -1) && hit.collider.gameObject == gameObject)
            Click();
    }

    public void Click()
    {
        if (targetObject && !string.IsNullOrEmpty(messageName)) targetObject.SendMessage(messageName);
    }
}
