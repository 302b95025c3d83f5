using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// A group of base objects handled as one component.
/// </summary>
public class Group : BaseComponent {

    /// <summary>
    /// The members.
    /// </summary>
    public List<BaseObject> members = new List<BaseObject>();

    void VisibleChanged()
    {

    }
}
