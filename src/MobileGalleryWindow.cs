/*
 * Adds the name of the first picked category and its robot count to the list drawing, giving text
 * such as "Arms  (12)".
 */
using UnityEngine;

public class MobileGalleryWindow : GalleryWindow
{
    public UILabel categoryName;
    protected override void DrawRobotList()
    {
        base.DrawRobotList();
        if (_categoryList.PickedItems.Count > 0)
        {
            string text = _categoryList.PickedFirst.GetData<string>((int)CategotyCollum.Name);
            text = text + "  (" + _robotList.items.Count.ToString() + ")";
            categoryName.text = text;
        }
    }
}
