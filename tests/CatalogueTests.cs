using System.Collections.Generic;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

/// <summary>
/// The catalogue and the windows built on it: the part and connector browsers, packages, the
/// part list, the gallery's lists and the languages, driven from the screens through the
/// player's lines; the catalogue helpers through their public calls.
/// </summary>
public class CatalogueTests : ScreenWorld
{
	/// <summary>
	/// A file added to this test's copy of Assets/Resources.
	/// </summary>
	void Resource(string path, string text)
	{
		string file = Path.Combine(root, "Assets", "Resources", path);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, text);
	}

	/// <summary>
	/// Opens an example of the desktop gallery: Rover is IDEAS (category 3), robot 0.
	/// </summary>
	void OpenRover()
	{
		Scene.BuildDesktop();
		Host.Frames(2);
		Run("click Categories/Item3", "dclick Robots/Item0");
	}

	static string[] Parts(string screen)
	{
		List<string> parts = new List<string>();
		foreach (string line in screen.Split('\n'))
		{
			if (line.TrimStart().StartsWith("Part "))
				parts.Add(line.Trim().Split(' ')[1]);
		}
		return parts.ToArray();
	}

	[Fact]
	public void PartBrowserFiltersSearchesAndConfirmsByDoubleClickAndRecentKeys()
	{
		// A catalogue entry not in use is never listed.
		Resource("XML/Part/Etc/Wheel_Old.xml", File.ReadAllText(Path.Combine(root, "Assets/Resources/XML/Part/Etc/Wheel.xml"))
			.Replace("key=\"Wheel\"", "key=\"Wheel_Old\"").Replace("use=\"true\"", "use=\"false\""));
		Scene.BuildDesktop();
		Host.Frames(2);
		Run("click NewFile", "click AddPart", "click PartBrowser/AllCategories");
		Assert.Contains("  list Parts: 10 rows\n", Show());

		Run("click PartBrowser/Series/Item0");
		string screen = Show();
		Assert.Contains("      IDEAS\n", screen);
		Assert.Contains("toggle AllSeries: off", screen);
		Assert.Contains("list Parts: 3 rows\n      STEM [Bar 32x8]\n      STEM [Geared Motor]\n      STEM [Wheel 40]\n", screen);

		// The search ignores case and is sent after half a second of quiet.
		Run("type PartBrowser/Search WHEEL");
		Assert.Contains("list Parts: 1 rows\n      STEM [Wheel 40]\n", Show());
		Run("dclick PartBrowser/Parts/Item0", "mouse 300 300 down", "mouse 300 300 up");
		Assert.DoesNotContain("window PartBrowser", Show());

		// OK clears the search; the filters stay.
		Run("click AddPart");
		screen = Show();
		Assert.Contains("input Search: \n", screen);
		Assert.Contains("list Parts: 3 rows\n", screen);
		Run("click PartBrowser/Parts/Item0", "click PartBrowser/OK", "mouse 500 300 down", "mouse 500 300 up");

		// Key 2 confirms the pick before the last one.
		Run("click AddPart", "key 2", "mouse 700 300 down", "mouse 700 300 up");
		Assert.Equal(new[] { "Wheel[0]", "Frame_Bar[1]", "Wheel[2]" }, Parts(Show()));
	}

	[Fact]
	public void ConnectorBrowserListsFixersForAHoleAndAttachesThemFullyOrNot()
	{
		OpenRover();
		Run("click Assembly", "type ViewPopup Top");
		Transform plate = Robot.Instance.transform.Find("Frame_Plate[1]");
		ClickAt(plate.TransformPoint(new Vector3(-18f, 1.5f, 0f)));
		Run("key t");
		string screen = Show();
		Assert.Contains("window ConnectorBrowser: Connectors", screen);
		Assert.Contains("toggle AttachFully: on", screen);
		Assert.Contains("list Parts: 4 rows\n      STEM [Bolt 5mm]\n      IDEAS [Rivet 3mm]\n      IDEAS [Rivet 3mm (gray)]\n      IDEAS [Spacer 3mm]\n", screen);

		Run("click ConnectorBrowser/AttachFully", "click ConnectorBrowser/Series/Item3", "type ConnectorBrowser/Search gray");
		Assert.Contains("list Parts: 1 rows\n      IDEAS [Rivet 3mm (gray)]\n", Show());
		// Not fully: the 4 mm pin stands 1 mm out of the 3 mm hole.
		Run("dclick ConnectorBrowser/Parts/Item0", "wait 1");
		Assert.Contains("    Fixer Rivet_Gray[8] \"Rivet 3mm (gray)\" guid 8 pos (-18,2.5,0)", Show());

		// From below, into another hole: the last pick comes back picked, and key 1 attaches it
		// fully, flush with the face.
		Run("type ViewPopup Bottom");
		ClickAt(plate.TransformPoint(new Vector3(-6f, -1.5f, 0f)));
		Run("key t");
		screen = Show();
		Assert.Contains("toggle AttachFully: off", screen);
		Assert.Contains("list Parts: 3 rows\n      IDEAS [Rivet 3mm]\n    * IDEAS [Rivet 3mm (gray)]\n      IDEAS [Spacer 3mm]\n", screen);
		Run("click ConnectorBrowser/AttachFully", "key 1", "wait 1");
		Assert.Contains("    Fixer Rivet_Gray[9] \"Rivet 3mm (gray)\" guid 9 pos (-6,-1.5,0)", Show());
	}

	[Fact]
	public void PackagesSetTheStockAndHideWhatNoPackageHolds()
	{
		Scene.BuildDesktop();
		Host.Frames(2);
		Run("click NewFile", "click Package", "click PackageWindow/Packages/Item1", "click AddPackage");
		Assert.Contains("list Added: 1 rows\n      Starter Kit (1)\n", Show());

		// Confirming again counts only the packages added, for the fixers and cables too.
		Run("click ConfirmPackage", "click ConfirmPackage", "click PackageWindow/OK");
		PartPackage package = PartPackage.Instance;
		Assert.Equal(8, package.ConnectorsData.GetPartDataUnit("Rivet").remains);
		Assert.Equal(2, package.ConnectorsData.GetPartDataUnit("Cable_Short").remains);
		Assert.Equal(-2, package.ConnectorsData.GetPartDataUnit("Bolt").quantity);

		Run("click AddPart", "click PartBrowser/AllCategories", "click PartBrowser/Parts/Item0");
		string screen = Show();
		Assert.Contains("list Parts: 2 rows\n    * IDEAS [Plate 48x16]\n      IDEAS [Servo]\n", screen);
		Assert.Contains("Remains: x 4", screen);

		// A part with none left is listed but cannot be picked.
		package.PartsData.UsePart("Frame_Plate", 4);
		Run("click PartBrowser/Cancel", "click AddPart");
		Assert.Contains("      IDEAS [Plate 48x16] (disabled)\n", Show());

		// With no package, every part is listed again, without a count.
		Run("click PartBrowser/Cancel", "click Package", "click PackageWindow/Added/Item0", "click DeletePackage",
			"click ConfirmPackage", "click PackageWindow/OK", "click AddPart");
		screen = Show();
		Assert.Contains("list Parts: 10 rows\n", screen);
		Assert.DoesNotContain("(disabled)", screen);
		Assert.DoesNotContain("Remains:", screen);
	}

	[Fact]
	public void PartListCountsTheRobotPerCategorySortedByName()
	{
		OpenRover();
		Run("click PartList");
		string screen = Show();
		// A cable counts half: Cable (0), truncated, and the total is the sum of the rows.
		Assert.Contains("list Categories: 9 rows\n    * Frame (1)\n    * Actuator (1)\n    * Sensor (0)\n    * Controller (0)\n" +
			"    * Display (0)\n    * Power (0)\n    * Fixer (1)\n    * Cable (0)\n    * Etc (2)\n", screen);
		Assert.Contains("list Parts: 5 rows\n    * Cable 60 x 0.5\n      Plate 48x16 x 1\n      Rivet 3mm x 1\n      Servo x 1\n      Wheel 40 x 2\n", screen);
		Assert.Contains("  Total: 5\n", screen);

		Run("click PartListWindow/Categories/Item8");
		Assert.Contains("list Parts: 1 rows\n    * Wheel 40 x 2\n  Name: Wheel 40\n", Show());
	}

	[Fact]
	public void CatalogueReadsResourcesAndKeepsStock()
	{
		PartDataHelper helper = new GameObject("Parts").AddComponent<PartDataHelper>();
		helper.partData = new PartData[helper.m_category.Length];
		for (int i = 0; i < helper.partData.Length; i++)
			helper.partData[i] = new PartData();
		helper.refreshAssets = true;
		Host.Frame();

		Assert.False(helper.refreshAssets);
		Assert.Equal(new[] { "Frame_Bar", "Frame_Plate", "Frame_Plate_Gray" }, System.Array.ConvertAll(helper.GetPartData("Frame").unit, u => u.key));
		PartDataUnit servo = helper.GetPartDataUnit("Servo");
		Assert.Equal(new object[] { "Servo", "IDEAS", "Servo", "Servo", -1, -1, true },
			new object[] { servo.name, servo.tooltip, servo.mesh, servo.texture.name, servo.quantity, servo.remains, servo.use });
		Assert.Equal("Frame_Plate", helper.GetImage("Plate 48x16").name);
		Assert.Null(helper.GetPartDataUnit("Nothing"));

		// A set count gains one on correction, an unset one becomes -2 (hidden); stock is then
		// used and returned; -1 is unlimited.
		helper.SetQuantity("Servo", 3);
		helper.CorrectQuantity(true);
		Assert.Equal(4, servo.remains);
		Assert.Equal(-2, helper.GetPartDataUnit("Motor").quantity);
		helper.UsePart("Servo", 3);
		helper.UsePart("Servo");
		Assert.Equal(0, servo.remains);
		helper.ReturnPart("Servo");
		Assert.Equal(1, servo.remains);
		helper.InitQuantity();
		helper.CorrectQuantity(false);
		helper.UsePart("Servo");
		Assert.Equal(-1, servo.remains);
		Assert.Equal(-1, helper.GetPartDataUnit("Motor").remains);
	}

	[Fact]
	public void CheckPartKeyLogsFilesWhoseKeyDiffersAndCountsThem()
	{
		Resource("XML/Fixer/Rivet_Old.xml", File.ReadAllText(Path.Combine(root, "Assets/Resources/XML/Fixer/Rivet.xml")));
		TextWriter console = System.Console.Out;
		StringWriter printed = new StringWriter();
		System.Console.SetOut(printed);
		try
		{
			new GameObject("Check").AddComponent<CheckPartKey>().refreshAssets = true;
			Host.Frame();
		}
		finally
		{
			System.Console.SetOut(console);
		}
		string[] log = printed.ToString().Replace("\r", string.Empty).Split('\n');

		Assert.Single(log, m => m.StartsWith("The Key is not same"));
		Assert.Contains("The Key is not same to File name : Rivet", log);
		Assert.Contains("   ---   Finish Check between XML and key : 17   ---", log);
	}

	[Fact]
	public void MobileGalleryListsExamplesFromItsDataOrElseFromResources()
	{
		Scene.BuildMobile();
		Host.Frames(2);
		// Categories the data does not hold are read from Resources XML/Robot/<category>.
		DGNCategoryDataHelper.Instance.dgnData = new DGNData[0];
		Run("click Categories/Item3");
		string screen = Show();
		Assert.Contains("list Robots: 1 rows\n    * Rover\n", screen);
		Assert.Contains("Name: Rover\n", screen);
		Assert.Contains("CategoryName: IDEAS  (1)\n", screen);
	}

	[Fact]
	public void ChangingLanguageRelocalizesTheScreenAndIsKept()
	{
		Resource("Localization/fr.txt", "Rover = Rover (fr)\nRover Mobile = Rover (fr, mobile)\n");
		OpenRover();
		Run("click Option");
		string screen = Show();
		Assert.Contains("RobotName: Rover\n", screen);
		Assert.Contains("popup Language: English\n", screen);
		Assert.Equal(new[] { "English", "French", "German" }, Localization.Instance.languageSelection.items);

		Run("type Language German", "click Main");
		screen = Show();
		Assert.Contains("RobotName: Erkundungsfahrzeug\n", screen);
		Assert.Contains("Name: Erkundungsfahrzeug\n", screen);
		// A key missing from the table shows as itself.
		Assert.Contains("Level: IDEAS : Rover\n", screen);
		Assert.Equal("de", Configuration.GetValue("Language"));

		Run("type Language French");
		screen = Show();
		Assert.Contains("RobotName: Rover (fr, mobile)\n", screen);
		Assert.Contains("Name: Rover (fr, mobile)\n", screen);
		Assert.Equal("fr", Configuration.GetValue("Language"));
	}

	[Fact]
	public void TheChosenLanguageIsReadBackAtTheNextStart()
	{
		OpenRover();
		Run("click Option", "type Language German");
		Host.Reset();
		OpenRover();
		Run("click Option");
		string screen = Show();
		Assert.Contains("RobotName: Erkundungsfahrzeug\n", screen);
		Assert.Contains("popup Language: German\n", screen);
	}
}
