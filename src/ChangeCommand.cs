using UnityEngine;

/// <summary>
/// A part, fixer or cable given another definition. It is made before the swap; undo loads the
/// old definition and redo the new one, as Robot.ChangePart, Fixer.Change and Cable.Change do.
/// </summary>
public class ChangeCommand : methodCommand
{
	private TextAsset _oldXml;
	private TextAsset _newXml;

	public ChangeCommand(undoManager manager, GameObject go, TextAsset oldXml, TextAsset newXml)
		: base(manager, UndoStatus.Change, null, go)
	{
		_oldXml = oldXml;
		_newXml = newXml;
	}

	protected override void OnUnExcute()
	{
		Load(_oldXml);
	}

	protected override void OnExcute()
	{
		Load(_newXml);
	}

	private void Load(TextAsset xml)
	{
		if (_gameObject == null || xml == null)
			return;

		Part part = _gameObject.GetComponent<Part>();
		Fixer fixer = _gameObject.GetComponent<Fixer>();
		Cable cable = _gameObject.GetComponent<Cable>();
		if (part != null)
			robot.ChangePart(part, xml);
		else if (fixer != null)
		{
			fixer.xml = xml;
			fixer.Change(LoadOption.Design);
		}
		else if (cable != null)
		{
			cable.xml = xml;
			cable.Change(LoadOption.Design);
		}
	}
}
