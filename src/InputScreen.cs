/*
 * Passes press, click, drag and scroll events from an RNguiBase widget to a target GameObject. It
 * uses SendMessage with the method names held in the four string fields. Drag passes its Vector2
 * delta, scroll passes its float delta, and press and click pass nothing. With no target nothing
 * is sent, and DontRequireReceiver lets the target lack a method without an error.
 */
using UnityEngine;

public class InputScreen : RNguiBase
{
    public GameObject target;
    public string pressFunctionName = string.Empty;
    public string dragFunctionName = string.Empty;
    public string clickFunctionName = string.Empty;
    public string scrollFunctionName = string.Empty;

    protected override void Press()
    {
        base.Press();
        if (target != null)
        {
            target.SendMessage(pressFunctionName, SendMessageOptions.DontRequireReceiver);
        }
    }

    protected override void Click()
    {
        base.Click();
        if (target != null)
        {
            target.SendMessage(clickFunctionName, SendMessageOptions.DontRequireReceiver);
        }

    }

    protected override void Drag(Vector2 delta)
    {
        base.Drag(delta);
        if (target != null)
        {
            target.SendMessage(dragFunctionName, delta, SendMessageOptions.DontRequireReceiver);
        }
    }

    protected override void Scroll(float delta)
    {
        base.Scroll(delta);

        if (target != null)
        {
            target.SendMessage(scrollFunctionName, delta, SendMessageOptions.DontRequireReceiver);
        }
    }
}
