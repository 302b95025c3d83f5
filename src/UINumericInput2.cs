/*
 * A text input that keeps only the characters RPlus.Helper.FilterNumeric passes, and reports edits
 * to eventReceiver after a pause. OnInput applies backspace, submit and validated characters to
 * mText, and sends OnInputChanged after each edit. That handler records the time and sets a
 * pending flag. OnUpdate sends functionName to eventReceiver, with this object, once more than
 * _threshold seconds pass without another edit and the text is not empty.
 */
using UnityEngine;

public class UINumericInput2 : UIInput2
{
    private float _time;
    private bool _changeInput;

    public float _threshold = 0.5f;

    private void OnScroll(float mount)
    {
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        // With a threshold of 0.5, edits at 1.0 s and 1.3 s produce one send after 1.8 s. Empty
        // text keeps the edit pending until text arrives.
        if (eventReceiver != null && _changeInput && Mathf.Abs(_time - Time.time) > _threshold &&
            !string.IsNullOrEmpty(mText))
        {
            eventReceiver.SendMessage(functionName, CachedGameObject, SendMessageOptions.DontRequireReceiver);
            _time = Time.time;
            _changeInput = false;
        }
    }

    protected override void OnInput(string input)
    {
        // Init runs when mDoInit is set, before any input is handled.
        if (mDoInit)
            Init();

        input = RPlus.Helper.FilterNumeric(input);

        // If the input is disabled, do nothing
        if (selected && enabled && NGUITools.GetActive(CachedGameObject))
        {
            // On Android and iPhone players, filtered input is not applied here.
            if (Application.platform == RuntimePlatform.Android)
                return;

            if (Application.platform == RuntimePlatform.IPhonePlayer)
                return;

            for (int i = 0, imax = input.Length; i < imax; ++i)
            {
                char c = input[i];

                // Character 8 is backspace. It removes the last character and does nothing on
                // empty text.
                if (c == 8)
                {
                    if (mText.Length > 0)
                    {
                        mText = mText.Substring(0, mText.Length - 1);
                        SendMessage("OnInputChanged", this, SendMessageOptions.DontRequireReceiver);
                    }
                }
                else if (c == '\r' || c == '\n')
                {
                    // Not multi-line input, or control is not held down
                    if (!label.multiLine || (!Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl)))
                    {
                        // Enter without Ctrl, or any Enter on a single-line label, submits and
                        // deselects. Returning here drops the rest of this input string.
                        current = this;
                        if (onSubmit != null) onSubmit(mText);
                        if (eventReceiver == null) eventReceiver = CachedGameObject;

                        current = null;
                        selected = false;
                        return;
                    }

                    // Ctrl+Enter on a multi-line label reaches the validator. It is added as "\n"
                    // unless the validator returns 0.
                    if (validator != null) c = validator(mText, c);
                    if (c == 0) continue;

                    if (c == '\n' || c == '\r')
                    {
                        if (label.multiLine)
                            mText += "\n";
                    }
                    else mText += c;

                    SendMessage("OnInputChanged", this, SendMessageOptions.DontRequireReceiver);
                }
                else if (c >= ' ')
                {
                    if (validator != null) c = validator(mText, c);
                    if (c == 0) continue;
                    mText += c;
                    SendMessage("OnInputChanged", this, SendMessageOptions.DontRequireReceiver);
                }
            }
            UpdateLabel();
        }
    }

    private void OnInputChanged()
    {
        // Each edit restarts the quiet period.
        _time = Time.time;
        _changeInput = true;
    }
}
