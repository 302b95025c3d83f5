/*
 * Draws a scrollable column of toggles, one per filter string, and keeps the set of checked ones.
 * Assigning filters checks all of them, and OnGUI reports whether any toggle changed during that
 * GUI pass.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class FilterView
{
    private string[] _filters;
    private List<string> _selectedFilters;
    private Vector2 _scrollPos;

    public FilterView()
    {
        _selectedFilters = new List<string>();
    }

    public bool OnGUI(Rect rect)
    {
        bool ret = false;
        GUI.Box(rect, string.Empty);
        if (_filters.Length > 0)
        {
            // The view is inset 3 pixels on each side so the toggles sit inside the box border.
            Rect viewAreaRect = new Rect(
                rect.x + 3.0f,
                rect.y + 3.0f,
                rect.width - 6.0f,
                rect.height - 6.0f
            );

            GUILayout.BeginArea(viewAreaRect);
            _scrollPos = GUILayout.BeginScrollView(_scrollPos);
            foreach (string text in _filters)
            {
                bool bprev, bnext;

                if (_selectedFilters.IndexOf(text) >= 0)
                    bprev = true;
                else
                    bprev = false;

                bnext = GUILayout.Toggle(bprev, text);

                // Only a change of state edits the list, so each click adds or removes the name
                // once and sets ret to true.
                if (bprev != bnext)
                {
                    ret = true;
                    if (bprev == true && bnext == false)
                        _selectedFilters.Remove(text);
                    else if (bprev == false && bnext == true)
                        _selectedFilters.Add(text);
                }
            }
            GUILayout.EndScrollView();
            GUILayout.EndArea();
        }

        return ret;
    }

    public string[] filters
    {
        get { return _filters; }
        set
        {
            _filters = value;
            _selectedFilters.Clear();
            _selectedFilters.AddRange(_filters);
        }
    }

    public string[] selectedFilters
    {
        // Returns a new array, so callers cannot change the selection through it.
        get { return _selectedFilters.ToArray(); }
    }
}
