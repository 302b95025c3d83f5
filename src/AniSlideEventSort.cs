/*
 * Orders slide events by ascending Index, so negative, copied indices sort first.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class AniSlideEventSort : IComparer<AniSlideEvent>
{
    public int Compare(AniSlideEvent x, AniSlideEvent y)
    {
        return x.Index.CompareTo(y.Index);
    }
}
