using UnityEngine;

/// <summary>
/// Release window.
/// </summary>
[ExecuteInEditMode]
public class ReleaseWindow : Window
{

    /// <summary>
    /// The asset.
    /// </summary>
    public TextAsset asset;

    
    /// <summary>
    /// The viewer.
    /// </summary>
    public UITextViewer viewer;
    
    /// <summary>
    /// The note update.
    /// </summary>
    public bool noteUpdate = false;

    /// <summary>
    /// The _path.
    /// </summary>
    public string _path = "Text";

    /// <summary>
    /// The _name.
    /// </summary>
    public string _name = "ReleaseNote_";

    /// <summary>
    /// Gets the full name.
    /// </summary>
    /// <value>The full name.</value>
    string _FullName
    {
        get
        {
            // Appends the current language code to _name; with code "en" this gives
            // "ReleaseNote_en".
            return _name + Localization.Instance.currentLanguageCode;
        }
    }
    

    /// <summary>
    /// Update this instance.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // noteUpdate is a one-shot request that is honoured in edit mode too. A null asset clears
        // the request without touching the text.
        if (noteUpdate)
        {
            if (asset != null)
            {
                viewer.label.text = asset.text;
            }

            noteUpdate = false;
        }
    }
    
}
