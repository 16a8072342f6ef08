// The start, doing the engine's part: builds the scene, runs 6 simulated seconds, then one UI event a line of input.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program {
	public static void Main (string[] args)
	{
		// Build reads args[0] as the path of a JSON file, so Main needs at least that one
		// argument.
		other_CommonUtil util = Build (args);
		// Six simulated seconds at 0.02 s a frame give the scene's start-up coroutines time to
		// finish before the first print.
		Engine.Run (6);
		Print (util);
		string line;
		// Input ends at end of stream or once the app has asked to quit; each line is echoed,
		// dispatched as an event, then given one simulated second so Update and coroutines react
		// before the state is printed.
		while (!Application.quit && (line = Console.ReadLine ()) != null) {
			Console.WriteLine ("> " + line);
			Event (util, line.Split (' ', StringSplitOptions.RemoveEmptyEntries));
			Engine.Run (1);
			Print (util);
		}
	}

	public static other_CommonUtil Build (params string[] args)
	{
		// Engine and SDK are reset first so a second Build in one process, as the tests do, starts
		// with no behaviours, coroutines, configs or listeners left from the last.
		Engine.Reset ();
		RiseSdkListener.Reset ();
		Application.dataPath = Path.GetDirectoryName (Path.GetFullPath (args[0]));
		RiseSdk.Instance.extraData = File.ReadAllText (args[0]);
		// Apart from "ab", which only sets IsABCAR, an "id=value" argument sets an SDK config, so
		// "9=9" makes GetConfig (9) return "9"; Split with a count of 2 keeps any later '=' in the
		// value, and any other argument counts as an installed package for HasApp.
		foreach (string arg in args.Skip (1).Where (a => a != "ab")) {
			string[] config = arg.Split ('=', 2);
			if (config.Length == 2)
				RiseSdk.Instance.configs[int.Parse (config[0])] = config[1];
			else
				RiseSdk.Instance.installedApps.Add (arg);
		}
		// The component's Awake runs inside AddComponent, before any field below is assigned.
		other_CommonUtil util = new GameObject ("CommonUtil").AddComponent<other_CommonUtil> ();
		util.IsABCAR = args.Contains ("ab");
		util.Global = new GameObject ("Global", typeof (XGameConfigs));
		GameObject ui = util.UIpanel = new GameObject ("UIpanel", typeof (other_UI_Manage));
		// Each of the four bars is a Bar object holding a Fill image kept in XcarPrc and a NUM
		// text, which Print finds by name under the image's parent.
		for (int i = 0; i < 4; i++) {
			GameObject bar = Child (ui, "Bar" + i);
			util.XcarPrc[i] = Child (bar, "Fill").AddComponent<Image> ();
			Child (bar, "NUM").AddComponent<Text> ();
		}
		util.dlg = Child (ui, "dlg");
		util.dlg.SetActive (false);
		util.racingnow = Child (ui, "racingnow");
		util.Loading = Child (ui, "Loading");
		util.RangeCar = Child (ui, "RangeCar").AddComponent<Image> ();
		util.name = Child (ui, "Name").AddComponent<Text> ();
		// The camera starts at (0, 2, -6); other_Camera_Control records that pose in its Start and
		// offsets it from there.
		new GameObject ("Camera", typeof (other_Camera_Control)).transform.localPosition = new Vector3 (0, 2, -6);
		util.CarRoot = new GameObject ("CarRoot", typeof (DragRotate));
		// Car dragging starts off, and Event checks enabled, so a car drag does nothing until the
		// app turns it on.
		util.CarRoot.GetComponent<DragRotate> ().enabled = false;
		util.carRoot = util.CarRoot.transform;
		return util;
	}

	static GameObject Child (GameObject parent, string name)
	{
		GameObject child = new GameObject (name);
		child.transform.parent = parent.transform;
		return child;
	}

	public static void Event (other_CommonUtil util, params string[] words)
	{
		// A word that matches no case does nothing.
		switch (words[0]) {
		case "color":
			Image swatch = new GameObject ("Swatch").AddComponent<Image> ();
			swatch.color = new Color (float.Parse (words[1]), float.Parse (words[2]), float.Parse (words[3]));
			util.OnClickColor (swatch);
			break;
		case "dlg":
			util.OnDlg ();
			break;
		case "click":
			util.OnClick ();
			break;
		case "race":
			util.OnloadGetabScene ();
			break;
		case "esc":
			// A pressed key counts as down only in the next frame, so it acts during the
			// Engine.Run that follows.
			Input.Press (KeyCode.Escape);
			break;
		case "drag":
			// Any word but "car" drags the UI panel, using the first IDragHandler among its
			// components.
			GameObject target = words[1] == "car" ? util.CarRoot : util.UIpanel;
			IDragHandler handler = target.GetComponent<IDragHandler> ();
			// As the engine's event system does, a drag reaches only an enabled handler.
			if (((Behaviour)handler).enabled)
				handler.OnDrag (new PointerEventData { delta = new Vector2 (float.Parse (words[2]), float.Parse (words[3])) });
			break;
		}
	}

	static void Print (other_CommonUtil util)
	{
		RiseSdk sdk = RiseSdk.Instance;
		// Until the car arrives CarRoot has no child, so car is null and position and colour print
		// empty.
		Transform car = util.carRoot.childCount > 0 ? util.carRoot.GetChild (0) : null;
		CarConfig config = XGameConfigs.instance.cars[0];
		Transform camera = other_Camera_Control.Instance.transform;
		Console.WriteLine ($"launched={sdk.launchedApp} quit={Application.quit} level={Application.loadedLevel} referrer={sdk.storeReferrer} exit={sdk.exitCalled}");
		Console.WriteLine ($"car={util.name.text} rank={util.RangeCar.sprite?.name} bars={string.Join (" ", util.XcarPrc.Select (b => b.fillAmount + "/" + b.transform.parent.Find ("NUM").GetComponent<Text> ().text))}");
		Console.WriteLine ($"position={car?.localPosition} colour={car?.Find ("Meshes/Body").GetComponent<MeshRenderer> ().material.color} yaw={util.carRoot.localEulerAngles.y} DragRotate={util.CarRoot.GetComponent<DragRotate> ().enabled}");
		Console.WriteLine ($"config={config.name} {config.topSpeed} {config.acc} {config.nosSpeed} {config.handle} lowpoly={config.lowpoly?.name}");
		Console.WriteLine ($"dlg={util.dlg.activeSelf} racingnow={util.racingnow.activeSelf} Loading={util.Loading.activeSelf} camera={camera.localPosition} {camera.localEulerAngles}");
	}
}
