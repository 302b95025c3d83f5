/*
 * Forwards the input's text to eventReceiver's functionName once edits pause for more than
 * _threshold seconds. OnInputChanged copies mText into search and records the time. OnUpdate sends
 * search and resets the time to 0, which means nothing is pending.
 */
using UnityEngine;

public class UITextInput2 : UIInput
{
    private float _time;
    private string search;

    public float _threshold = 0.5f;

    private void Start()
    {
        search = string.Empty;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (eventReceiver != null)
        {
            if (_time != 0 && Mathf.Abs(_time - Time.time) > _threshold)
            {
                eventReceiver.SendMessage(functionName, search, SendMessageOptions.DontRequireReceiver);
                Debug.Log("Send Message");

                _time = 0;
            }
        }
    }

    private void OnInputChanged()
    {
        Debug.Log("target : " + eventReceiver + ", name : " + functionName + ", text : " + mText);

        if (string.IsNullOrEmpty(mText))
            search = string.Empty;
        else
            search = mText;

        _time = Time.time;
    }
}
