/*
 * Runs the example scene under xUnit: each test builds it through Program.Build from a JSON file
 * in example/ plus configs, installed apps and "ab", advances simulated time with Engine.Run,
 * fires UI events through Program.Event, and checks components, the SDK's records and files under
 * the sdcard path. Build resets the static engine, SDK and Application state, so each Start call
 * in a test begins a fresh scene. Files written under the sdcard path outlive such a restart
 * within one test, which the race-scene test relies on.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One class, so the tests run one at a time; each starts on a cleared sdcard.
public class ShowroomTests {
	const string Sdcard = "/storage/emulated/0/.android/";

	public ShowroomTests () {
		if (Directory.Exists (Sdcard))
			Directory.Delete (Sdcard, true);
	}

	/// <summary>
	/// CallerFilePath is filled in at compile time with this source file's path, so example/ is
	/// found beside tests/ whatever the working directory.
	/// </summary>
	static string Example ([CallerFilePath] string test = "") => Path.GetDirectoryName (test) + "/../example/";

	// The example's scene on a fresh engine and SDK, run for the given simulated seconds.
	static other_CommonUtil Start (float seconds, string json, params string[] args) {
		// The JSON path goes first because Build reads it as args[0].
		other_CommonUtil util = Program.Build ([Example () + json, .. args]);
		Engine.Run (seconds);
		return util;
	}

	[Fact]
	public void CarShowroomTakesTheSdkDataAfterFiveSecondsAndLaunchesTheFirstInstalledApp () {
		// Only com.example.b is installed, so it is the app the scene launches.
		other_CommonUtil util = Start (6, "car.json", "ab", "com.example.b");
		Assert.Equal (60, util.tryPlayTime);
		Assert.Equal ("RaceFieldTextures/CarRank/RangeS", util.RangeCar.sprite.name);
		Assert.Equal ("12C", util.name.text);
		Assert.Equal (new[] { .5f, .75f, .8f, .8f }, util.XcarPrc.Select (b => b.fillAmount));
		Assert.Equal ("28", util.XcarPrc[3].transform.parent.Find ("NUM").GetComponent<Text> ().text);
		CarConfig car = XGameConfigs.instance.cars[0];
		Assert.Equal (("12C", 250f, 1.5f, 40f, 28f, "car_12c_race"), (car.name, car.topSpeed, car.acc, car.nosSpeed, car.handle, car.lowpoly.name));
		Assert.True (File.Exists (Sdcard + ".xxracingzz/car_12c_show"));
		Transform shown = util.carRoot.GetChild (0);
		Assert.Equal (("car_12c_show", new Vector3 ()), (shown.gameObject.name, shown.localPosition));
		Assert.True (util.CarRoot.GetComponent<DragRotate> ().enabled && shown.gameObject.GetComponentInChildren<Projector> ().enabled);
		Assert.False (util.Loading.activeSelf);
		Assert.Equal ("com.example.b", RiseSdk.Instance.launchedApp);
		// Extra data arriving after the car is shown changes nothing: the name stays 12C and
		// CarRoot still holds one car.
		RiseSdkListener.ReceiveServerExtra (File.ReadAllText (Example () + "car.json").Replace ("12C", "Late"));
		Engine.Run (1);
		Assert.Equal (("12C", 1), (util.name.text, util.carRoot.childCount));
	}

	[Fact]
	public void ServerDataByCallbackIsTakenAloneAndAPathAsAbNameKeepsTheDefault () {
		other_CommonUtil util = Start (2, "car.json", "ab");
		// Data arrives by callback after 2 seconds; its show bundle name "../x" is not used, and
		// car_12c_show loads instead.
		RiseSdkListener.ReceiveServerExtra (File.ReadAllText (Example () + "car.json").Replace ("12C", "Callback").Replace ("\"car_12c_show\"", "\"../x\""));
		Engine.Run (4);
		Assert.Equal ("Callback", util.name.text);
		Assert.Equal ("car_12c_show", util.carRoot.GetChild (0).gameObject.name);
	}

	[Fact]
	public void RaceScenesAreCopiedUnlessThereThenTheLevelLoads () {
		string copy = Sdcard + ".xxracingzz/city/AssetBundles/Android/";
		// "9=9" makes GetConfig (9) return "9", so StartLoad looks for city lowered, then
		// race_scenes_, then 9: cityrace_scenes_9.
		Start (6, "race.json", "9=9");
		foreach (string file in new[] { "Android", "Android.manifest", "cityrace_scenes_9", "cityrace_scenes_9.manifest" })
			Assert.True (File.Exists (copy + file));
		Assert.Equal ("China_01", Application.loadedLevel);
		// Changing a copied file and starting again shows that the copy is skipped while the
		// bundle is there.
		File.WriteAllText (copy + "Android", "changed");
		Start (6, "race.json", "9=9");
		Assert.Equal ("changed", File.ReadAllText (copy + "Android"));
		// Once the bundle is gone everything is copied again, overwriting the changed Android
		// file.
		File.Delete (copy + "cityrace_scenes_9");
		Start (6, "race.json", "9=9");
		Assert.Equal ("AssetBundleManifest\n", File.ReadAllText (copy + "Android"));
	}

	[Fact]
	public void AMissingRaceScenesBundleIsLoggedAndNoLevelLoads () {
		StringWriter log = new StringWriter ();
		Console.SetError (log);
		// "9=8" names cityrace_scenes_8, which was never copied, so StartLoad logs the path and
		// stops before any level loads.
		Start (6, "race.json", "9=8");
		Assert.Contains ("cityrace_scenes_8", log.ToString ());
		Assert.Null (Application.loadedLevel);
	}

	[Fact]
	public void TheMainAppIsLaunchedBeforeMainListAndQuitsTheShowroom () {
		// Both apps are installed; the main app wins over com.example.b, and the showroom then
		// quits.
		Start (6, "car.json", "ab", "com.example.b", "com.example.main");
		Assert.Equal ("com.example.main", RiseSdk.Instance.launchedApp);
		Assert.True (Application.quit);
		// With neither listed app installed, nothing is launched.
		Start (6, "car.json", "ab", "com.example.c");
		Assert.Null (RiseSdk.Instance.launchedApp);
		Assert.False (Application.quit);
	}

	[Fact]
	public void ColourSwatchPaintsTheBodyInCarModeOnly () {
		other_CommonUtil util = Start (6, "car.json", "ab");
		Program.Event (util, "color", "1", "0", "0");
		Assert.Equal (new Color (1, 0, 0), util.carRoot.GetChild (0).Find ("Meshes/Body").GetComponent<MeshRenderer> ().material.color);
		util = Start (6, "race.json", "9=9");
		// In race mode the swatch is ignored and CurCarColor keeps its default, all zero.
		Program.Event (util, "color", "1", "0", "0");
		Assert.Equal (new Color (), util.CurCarColor);
	}

	[Fact]
	public void DialogShowsDlgAndHidesRacingNow () {
		// Start (0) runs no frame; the dialog works before any Update.
		other_CommonUtil util = Start (0, "car.json", "ab");
		Program.Event (util, "dlg");
		Assert.True (util.dlg.activeSelf && !util.racingnow.activeSelf);
	}

	[Fact]
	public void GetAppOpensTheStoreWithTheReferrerUnlessTheMainAppIsInstalled () {
		// Configs 1 and 10 become utm_source=From_org_pkg in the referrer, with '=' encoded as
		// %3D.
		Program.Event (Start (6, "car.json", "ab", "1=org", "10=pkg"), "click");
		Assert.Equal ("com.example.main&referrer=utm_source%3DFrom_org_pkg", RiseSdk.Instance.storeReferrer);
		Program.Event (Start (6, "car.json", "ab", "com.example.main"), "click");
		Assert.Null (RiseSdk.Instance.storeReferrer);
	}

	[Fact]
	public void RaceButtonShowsLoadingAndLoadsChina01 () {
		other_CommonUtil util = Start (6, "car.json", "ab");
		Program.Event (util, "race");
		Assert.True (util.Loading.activeSelf);
		Assert.Equal ("China_01", Application.loadedLevel);
	}

	[Fact]
	public void BackKeyCallsOnExitOnAndroidOnly () {
		// Five frames of 0.02 s follow; the key is down in the first.
		Program.Event (Start (0, "car.json", "ab"), "esc");
		Engine.Run (.1f);
		Assert.True (RiseSdk.Instance.exitCalled);
		Program.Event (Start (0, "car.json", "ab"), "esc");
		// The platform changes after the press but before any frame runs, so the key is read off
		// Android.
		Application.platform = RuntimePlatform.LinuxPlayer;
		Engine.Run (.1f);
		Assert.False (RiseSdk.Instance.exitCalled);
	}

	[Fact]
	public void CameraDragMovesTheCameraByTheFactorWithinItsLimits () {
		// One tenth of a second lets the camera's Start record its pose before the drag.
		other_CommonUtil util = Start (.1f, "car.json", "ab");
		Transform camera = other_Camera_Control.Instance.transform;
		Program.Event (util, "drag", "camera", "100", "20");
		Engine.Run (.1f);
		// A drag of 100 and 20 pixels gives a yaw of 15 and a height of 5, which is 2 plus 3, so
		// both move 0.15 per pixel.
		Assert.Equal (15, camera.localEulerAngles.y, 3);
		Assert.Equal (5, camera.localPosition.y, 3);
		Program.Event (util, "drag", "camera", "1000", "1000");
		Engine.Run (.1f);
		// Large drags stop at the limits: yaw 90 and height 32, so an offset of at most 30.
		Assert.Equal ((90f, 32f), (camera.localEulerAngles.y, camera.localPosition.y));
		Program.Event (util, "drag", "camera", "-2000", "-2000");
		Engine.Run (.1f);
		// Dragging back past zero stops at yaw -90 and the start height of 2.
		Assert.Equal ((-90f, 2f), (camera.localEulerAngles.y, camera.localPosition.y));
	}

	[Fact]
	public void CarDragTurnsCarRootOnlyOnceTheCarHasSlidIn () {
		other_CommonUtil util = Start (5, "car.json", "ab");
		// Advances frame by frame until the car first appears under CarRoot.
		while (util.carRoot.childCount == 0)
			Engine.Run (Engine.step);
		Program.Event (util, "drag", "car", "40", "0");
		// Just as the car appears, DragRotate is still off, so the drag turns nothing.
		Assert.Equal (0, util.carRoot.localEulerAngles.y);
		Engine.Run (1);
		Program.Event (util, "drag", "car", "40", "0");
		// A second later it is on: 40 pixels at the factor 0.5 turn the car by -20 degrees.
		Assert.Equal (-20, util.carRoot.localEulerAngles.y);
	}
}
