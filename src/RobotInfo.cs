using UnityEngine;

/// <summary>
/// Robot info.
/// </summary>
public class RobotInfo : SingletonBase<RobotInfo> {

    /// <summary>
    /// The window.
    /// </summary>
    Window _window;
    
    /// <summary>
    /// The _image.
    /// </summary>
    public UITexture _image;

    /// <summary>
    /// The name.
    /// </summary>
    string _name;
    
    /// <summary>
    /// The _name editor.
    /// </summary>
    public UITextEditor2 _nameEditor;

    /// <summary>
    /// The author.
    /// </summary>
    string _author;

    /// <summary>
    /// The _author editor.
    /// </summary>
    public UITextEditor2 _authorEditor;

    /// <summary>
    /// The desc.
    /// </summary>
    string _desc;
    
    /// <summary>
    /// The _desc editor.
    /// </summary>
    public UITextEditor2 _descEditor;
    
    
    /// <summary>
    /// The _input label.
    /// </summary>
    public UILabel _InputLabel;

    /// <summary>
    /// The _changed.
    /// </summary>
    [HideInInspector]
    public bool _changed;

    /// <summary>
    /// Called on awake.
    /// </summary>
    protected override void OnAwake()
    {        
        //initializing window
        if (_window == null)
        {
            _window = GetComponent<Window>();
        }
        
        //setting robot info.
        if (_window != null)
        {
            // Each delegate is cleared before adding, so these handlers replace any set earlier
            // instead of stacking.
            _window.onOpen = null;
            _window.onOpen += ()=> {
                if (_nameEditor != null) {                    
                    // The name is loaded raw, not through RobotName. An empty name therefore shows
                    // an empty field plus the hint from CheckInputMessage, not the placeholder.
                    _nameEditor.SetText(_name);
                    CheckInputMessage();
                }

                if (_authorEditor != null) {
                    _authorEditor.SetText(RobotAuthor);
                }

                if (_descEditor != null) {
                    _descEditor.SetText(RobotDescription);
                }
            };

            _window.onOK = null;
            _window.onOK += () =>
            {
                if (_nameEditor != null)
                {
                    // Edited texts are taken even when empty. The properties then map an empty
                    // author or description to string.Empty and an empty name to "Input robot
                    // name", and those are the values the robot receives.
                    _name = _nameEditor.Text;
                }

                if (_authorEditor != null)
                {
                    _author = _authorEditor.Text;
                }

                if (_descEditor != null)
                {
                    _desc = _descEditor.Text;
                }

                // The robot is written and _changed raised only when a value differs, so an OK
                // without edits leaves _changed as it was.
                if (Robot.Instance.name != RobotName || Robot.Instance.author != RobotAuthor || Robot.Instance.description != RobotDescription)
                {
                    Robot.Instance.name = RobotName;
                    Robot.Instance.author = RobotAuthor;
                    Robot.Instance.description = RobotDescription;

                    _changed = true;
                }
            };

            _window.onCancel = null;
            _window.onCancel += () =>
            {
                // Cancel restores the editors from the cached fields, which hold the values from
                // the last OK or from ResetData.
                if (_nameEditor != null)
                {
                    _nameEditor.SetText(_name);
                }

                if (_authorEditor != null)
                {
                    _authorEditor.SetText(_author);
                }

                if (_descEditor != null)
                {
                    _descEditor.SetText(_desc);
                }
            };
        }

        // ResetData needs Robot.Instance during Awake, and it also clears _changed.
        ResetData();
    }
    
    /// <summary>
    /// Checks the input message.
    /// </summary>
    void CheckInputMessage()
    {
        // An empty name shows the hint. Without _InputLabel nothing is shown.
        if (string.IsNullOrEmpty(_name) && _InputLabel != null)
        {
            _InputLabel.text = "Input robot name";

            UIChangableLocalize loc = _InputLabel.GetComponent<UIChangableLocalize>();
            if (loc != null && loc.CachedGameObject.activeInHierarchy)
            {
                loc.Localize();
            }
        }
        else if (_InputLabel != null)
        {
            _InputLabel.text = "@no_text";

            // mLocStart skips Localize on the first non-empty call and re-localizes on later ones.
            if (mLocStart)
            {
                UIChangableLocalize loc = _InputLabel.GetComponent<UIChangableLocalize>();
                if (loc != null && loc.CachedGameObject.activeInHierarchy)
                {
                    loc.Localize();
                }
            }

            mLocStart = true;
        }
    }
    
    bool mLocStart;    

    /// <summary>
    /// Called on start.
    /// </summary>
    protected override void OnStart(){}
                                
    /// <summary>
    /// Called on update.
    /// </summary>
    protected override void OnUpdate()
    {
        if (UITextEditor2.FocusedTextEditor == _nameEditor)
        {
            // While the name editor has focus, the hint is replaced by "@no_text" and localized
            // again.
            if (!string.IsNullOrEmpty(_InputLabel.text))
            {
                _InputLabel.text = "@no_text";

                UIChangableLocalize loc = _InputLabel.GetComponent<UIChangableLocalize>();
                if (loc != null && loc.CachedGameObject.activeInHierarchy)
                {
                    loc.Localize();
                }
            }
        }
    }

    /// <summary>
    /// Resets the data.
    /// </summary>
    public void ResetData()
    {
        _name = Robot.Instance.name;
        _author = Robot.Instance.author;
        _desc = Robot.Instance.description;

        _changed = false;
    }

    /// <summary>
    /// Gets the name of the robot.
    /// </summary>
    /// <value>The name of the robot.</value>
    public string RobotName
    {
        get
        {
            if (!string.IsNullOrEmpty(_name))
            {
                return _name;
            }
            else
            {
                // This placeholder stands in for an empty name, and onOK stores it on the robot as
                // the name.
                return "Input robot name";
            }
        }
    }
    
    /// <summary>
    /// Gets the name of the robot author.
    /// </summary>
    /// <value>The name of the robot author.</value>
    public string RobotAuthor
    {
        get
        {
            if (!string.IsNullOrEmpty(_author))
            {
                return _author;
            }
            else
            {
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Gets the robot description.
    /// </summary>
    /// <value>The robot description.</value>
    public string RobotDescription
    {
        get
        {
            if (!string.IsNullOrEmpty(_desc))
            {
                return _desc;
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
