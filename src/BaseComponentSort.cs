/*
 * Orders BaseComponent instances by ascending guid, using the guid's own CompareTo.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class BaseComponentSort : IComparer<BaseComponent>
{
    public int Compare(BaseComponent x, BaseComponent y)
    {
        return x.guid.CompareTo(y.guid);
    }
}
