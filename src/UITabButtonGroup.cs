using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// A row of tab buttons, each with the page it shows. Clicking a tab's button, or calling Tab,
/// shows that tab's page, hides the others and passes the tab's index to onTab, also when the tab
/// was already selected.
/// </summary>
public class UITabButtonGroup : CachedComponentBase
{
	[Serializable]
	public class TabItem
	{
		public UICommonButton button;
		public GameObject page;
	}

	public List<TabItem> tabList = new List<TabItem>();
	public Action<int> onTab;

	private List<UICommonButton> _hookedButtons = new List<UICommonButton>();

	void Awake()
	{
		HookButtons();
	}

	void Start()
	{
		HookButtons();
	}

	/// <summary>
	/// Selects the tab at index; an index outside tabList does nothing.
	/// </summary>
	public void Tab(int index)
	{
		HookButtons();

		if (index < 0 || index >= tabList.Count)
			return;

		for (int i = 0; i < tabList.Count; i++)
		{
			TabItem item = tabList[i];
			if (item == null || item.page == null)
				continue;
			if (item.page.activeSelf != (i == index))
				item.page.SetActive(i == index);
		}

		if (onTab != null)
			onTab(index);
	}

	/// <summary>
	/// Hooks each tab button's click once; it runs again where tabs may have been added since.
	/// </summary>
	private void HookButtons()
	{
		for (int i = 0; i < tabList.Count; i++)
		{
			TabItem item = tabList[i];
			if (item == null || item.button == null || _hookedButtons.Contains(item.button))
				continue;

			int index = i;
			item.button.onClick += () => Tab(index);
			_hookedButtons.Add(item.button);
		}
	}
}
