/*
 * Shows a per-language texture on a RawImage. A fixed table maps I2 language names to indexes in
 * textures, and unknown languages use the English index, 2. The image refreshes on every
 * localization event and whenever the component is enabled after Start.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System.Collections.Generic;

public class MultiLanguageImage : MonoBehaviour
{
    bool started = false;
    public string TextureName;
    public Texture[] textures;

    /// <summary>
    /// Indexes run up to 8, so textures needs at least nine entries in this order, or lookups go
    /// out of range.
    /// </summary>
    private Dictionary<string, int> languages = new Dictionary<string, int>
    {
        { "Chinese", 0 },
        { "Chinese (Traditional)", 1 },
        { "English", 2 },
        { "German", 3 },
        { "Japanese", 4 },
        { "Korean", 5 },
        { "Portuguese", 6 },
        { "Spanish", 7 },
        { "Turkish", 8 },
    };

    private RawImage img;

    private void Awake()
    {
        img = this.GetComponent<RawImage>();
        // This is unsubscribed in OnDestroy, so the event stops calling a destroyed component.
        LocalizationManager.OnLocalizeEvent += OnLocalLize;
    }

    private void OnDestroy()
    {
        LocalizationManager.OnLocalizeEvent -= OnLocalLize;
    }

    private void Start()
    {
        // OnEnable runs before Start on first activation. The flag makes that first call do
        // nothing, and Start does the first refresh.
        started = true;
        OnEnable();
    }

    private void OnEnable()
    {
        if (started)
            OnLocalLize();
    }

    // Update is called once per frame
    private void Update()
    {
    }

    private int GetLanguageIndex()
    {
        if (languages.ContainsKey(LocalizationManager.CurrentLanguage))
        {
            return languages[LocalizationManager.CurrentLanguage];
        }
        else
        {
            return languages["English"];
        }
    }

    private Texture GetTexture(int index)
    {
        return textures[index];
    }

    void OnLocalLize()
    {
        img.texture = GetTexture(GetLanguageIndex());
    }
}
