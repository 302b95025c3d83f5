/*
 * Unit checks for the core helpers, each built directly with no screen: a servo whose value maps
 * to its Z rotation and back, a control table that clamps items and forwards its goal to a servo,
 * a key=value reader, text round trips of vectors, quaternions and matrices, a stack that holds no
 * duplicates, an undo buffer and a pre-order tree walk. Each test builds its own objects, so none
 * depends on another's state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CoreTests : World
{
	[Fact]
	public void ServoTurnsByGoalAndReadsItBack()
	{
		ServoController servo = new GameObject("servo").AddComponent<ServoController>();
		// At 90 degrees the servo reads 256, and goal 512 puts Z at 0, so 256 units span 90
		// degrees; each read of PresentValue follows a Refresh, which the test relies on to pick
		// up the new pose.
		servo.transform.localEulerAngles = new Vector3(0, 0, 90);
		servo.Refresh();
		Assert.Equal(256, servo.PresentValue);
		Assert.Equal(256, servo.GoalValue);

		servo.GoalValue = 512;
		Assert.Equal(0f, servo.transform.localEulerAngles.z, 3);
		servo.Refresh();
		Assert.Equal(512, servo.PresentValue);
		servo.GoalValue = 768;
		servo.Refresh();
		Assert.Equal(768, servo.PresentValue);

		// 5000 is past the range, so the goal is held at maxValue.
		servo.GoalValue = 5000;
		Assert.Equal(servo.maxValue, servo.GoalValue);
	}

	[Fact]
	public void ServoWithLooseBodyTurnsItsParentTheOtherWay()
	{
		GameObject body = new GameObject("body");
		ServoController servo = new GameObject("servo").AddComponent<ServoController>();
		servo.transform.parent = body.transform;
		// With fixedBody off, Refresh at zero angle makes 512 the start, so goal 768 is a 256-unit
		// (90 degree) turn that lands on the parent body instead of the servo.
		servo.fixedBody = false;
		servo.Refresh();
		servo.GoalValue = 768;
		Assert.Equal(90f, body.transform.eulerAngles.z, 3);
	}

	[Fact]
	public void ControlTableClampsItemsAndDrivesTheServoGoal()
	{
		GameObject go = new GameObject("table");
		CtrlTable table = go.AddComponent<CtrlTable>();
		table.servo = go.AddComponent<ServoController>();
		table.items = new CtrlItem[] { new CtrlItem(30, "Goal", 512, 0, 1023), new CtrlItem(32, "Speed", 0, 0, 100) };

		// Goal (item 30) is clamped to its 0..1023 range before reaching the servo, so 2000
		// becomes 1023; Speed's -5 becomes its minimum 0.
		table.WriteItemValue(30, 2000);
		Assert.Equal(1023, table.servo.GoalValue);
		table.WriteItemValue(32, -5);
		Assert.Equal(0, table.ReadItemValue(32));

		// Item 30 reads the servo's goal back rather than a stored copy, and an unknown address
		// gives null.
		table.servo.GoalValue = 100;
		Assert.Equal(100, table.ReadItemValue(30));
		Assert.Null(table.GetItem(99));
	}

	[Fact]
	public void ByteReaderReadsADictionary()
	{
		// Keys and values are trimmed and $n becomes a newline. The value runs from the first '=',
		// so c gets d=e. Lines with an empty key or value are dropped, and the later a=2 replaces
		// a = 1, leaving three entries.
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes("a = 1\r\nb=x$ny\n=skip\nkey=\nc=d=e\na=2");
		Dictionary<string, string> dict = new ByteReader(bytes).ReadDictionary();
		Assert.Equal("2", dict["a"]);
		Assert.Equal("x\ny", dict["b"]);
		Assert.Equal("d=e", dict["c"]);
		Assert.Equal(3, dict.Count);
	}

	[Fact]
	public void CommonWritesAndReadsVectorsQuaternionsAndMatrices()
	{
		Vector3 v = new Vector3(1.5f, -2f, 3.25f);
		Assert.Equal(v, Common.StringToVector(Common.VectorToString(v)));

		Quaternion q = Quaternion.Euler(10, 20, 30);
		Assert.Equal(q, Common.StringToQuaternion(Common.QuaternionToString(q)));

		Matrix4x4 m = Matrix4x4.TRS(v, q, Vector3.one);
		Matrix4x4 back = Common.StringToMatrix(Common.MatrixToString(m));
		Assert.Equal(m.GetRow(0), back.GetRow(0));
		Assert.Equal(m.GetRow(2), back.GetRow(2));
		// The matrix text keeps only the top three rows, so the read-back bottom row is zero; the
		// 180 degree X turn checks quaternion extraction at a half turn.
		Assert.Equal(Vector4.zero, back.GetRow(3));
		Assert.Equal(v, Common.VectorFromMatrix(m));
		Assert.Equal(q, Common.QuaternionFromMatrix(m));
		Assert.Equal(Quaternion.Euler(180, 0, 0), Common.QuaternionFromMatrix(Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(180, 0, 0), Vector3.one)));
	}

	[Fact]
	public void DontOverlapStackKeepsOneOfEachMostRecentFirst()
	{
		DontOverlapStack<string> stack = new DontOverlapStack<string>();
		// An empty stack has no next item. Setting a, b, then a again moves a back on top rather
		// than adding it, so the order is a, b; Next goes to the older b, Prev returns,
		// MoveLast(a) sends a to the bottom, and RemoveCurrent drops b.
		Assert.False(stack.Next());
		stack.Current = "a";
		stack.Current = "b";
		stack.Current = "a";
		Assert.Equal("a", stack.Current);
		Assert.True(stack.Next());
		Assert.Equal("b", stack.Current);
		Assert.True(stack.Prev());
		Assert.Equal("a", stack.Current);
		stack.MoveLast("a");
		Assert.Equal("b", stack.Current);
		Assert.True(stack.RemoveCurrent());
		Assert.Equal("a", stack.Current);
	}

	[Fact]
	public void UndoRedoBufferStepsAndDropsTheRedoChain()
	{
		UndoRedoBuffer buffer = new UndoRedoBuffer();
		Assert.False(buffer.CanUndo);
		// After one, two, three, Undo steps back to two, then to one, the first entry, where
		// CanUndo turns false. Adding four after Redo to two drops three, leaving one, two, four.
		buffer.Add("one");
		buffer.Add("two");
		buffer.Add("three");
		Assert.Equal("two", buffer.Undo());
		Assert.Equal("one", buffer.Undo());
		Assert.False(buffer.CanUndo);
		Assert.Equal("two", buffer.Redo());
		buffer.Add("four");
		Assert.False(buffer.CanRedo);
		Assert.Equal(3, buffer.Count);
		Assert.Equal("two", buffer.Undo());
	}

	class Node
	{
		public string name;
		public List<Node> children;
	}

	[Fact]
	public void FlattenListsATreeInPreOrder()
	{
		// c has null children and d an empty list; both count as leaves, and the walk visits a
		// node before its children: a, b, c, d.
		Node tree = new Node { name = "a", children = new List<Node> {
			new Node { name = "b", children = new List<Node> { new Node { name = "c" } } },
			new Node { name = "d", children = new List<Node>() } } };
		Assert.Equal("abcd", string.Concat(tree.Flatten(n => n.children).Select(n => n.name)));
	}
}
