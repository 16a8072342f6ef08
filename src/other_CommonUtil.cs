/*
 * Drives a startup flow that reads JSON configuration, stages asset bundles, and then either shows
 * a single car or hands over to a scene loader. Start waits up to five seconds for the SDK's
 * server extra data and passes it, or the SDK's stored copy, to initdata. initdata fills names,
 * paths and UI, then starts StartOther. StartOther copies missing bundle files from the APK assets
 * to an external folder through loadasset and CreateModelFile, runs OpenMainPkg, and continues
 * with loadGetNew in car mode (IsABCAR) or loadGetNewScene otherwise. UI handlers recolour the
 * shown car, open a dialog and request the main package.
 */
using UnityEngine;
using System.IO;  
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class other_CommonUtil : MonoBehaviour {
	/// <summary>
	/// Package names from the JSON "MainList" array, tried in order by OpenMainPkg; null until
	/// initdata runs.
	/// </summary>
	private List<JSONObject> MainList;

	/// <summary>
	/// Set in Awake, so the last instance to wake is the one referenced.
	/// </summary>
	public static other_CommonUtil instance;
	public GameObject dlg;
	public GameObject racingnow;
	public bool IsABCAR;
	public GameObject Loading;
	public GameObject CarRoot;
	public Image RangeCar;
	public Text name;
	public Image[] XcarPrc = new Image[4];
	public GameObject Global, UIpanel;
	/// <summary>
	/// Bundle file names copied to external storage in non-car mode; filled by loadUrlName and read
	/// by StartOther.
	/// </summary>
	private List<string> Tosdcardfilename  = new List<string >();

	public int tryPlayTime;

	private List<string> filePath = new List<string>();

	/// <summary>
	/// Replaced only by an "AbName" value that passes IsPlainFileName, so it stays usable as a
	/// single file or folder name in the paths below.
	/// </summary>
	private string AbpkgName = "car_12c_show";
	private string pkgName = "com.speed.car.drift.racing12";
	private string destinationDir = "/storage/emulated/0/.android/";
	/// <summary>
	/// Both paths stay empty until initdata builds them from AbpkgName, so the copy and existence
	/// checks must run after it.
	/// </summary>
	private string Orgpath = string.Empty;
	private string DestinationPathinSdcard = string.Empty;

	public Transform carRoot;
	private GameObject curCar;
	public Color CurCarColor;
	/// <summary>
	/// Set when the server callback delivers data, so Start skips the stored fallback.
	/// </summary>
	bool ReadNewJsoned=false;

	void Awake()
	{
		instance = this;
		// Initialising the SDK here, before Start, lets Start subscribe to its listener and query
		// GetExtraData.
		RiseSdk.Instance.Init ();
	}
		
	public void OnClickColor(Image item)
	{
		// Recolouring is offered only in car mode, and takes effect only once loadGetNew has set
		// curCar.
		if (!IsABCAR)
			return;
		Transform BodyCore = curCar == null ? null : curCar.transform.Find ("Meshes/Body");

		if(BodyCore!=null)
		{
			// Reading material gives this renderer its own copy, so only this car changes; the
			// colour is also kept in CurCarColor.
			BodyCore.GetComponent<MeshRenderer> ().material.color = item.color;
			CurCarColor = item.color;
		}
	}

	public void OnDlg()
	{
		if(dlg!=null)
		{
			if (racingnow != null)
				racingnow.SetActive (false);
			dlg.SetActive (true);
		}

	}
	public void OnClick()
	{
		// Nothing happens when the package is already installed.
		if(RiseSdk.Instance.HasApp(pkgName))
		{
			
		}
		else
		{
			string org = RiseSdk.Instance.GetConfig (1);
			string pkg = RiseSdk.Instance.GetConfig (10);
			// Produces "pkg&referrer=utm_source%3DFrom_<org>_<pkg>", where %3D is a URL-encoded
			// '='; config values "a" and "b" end it with From_a_b.
			string referrer = pkgName+@"&referrer=utm_source%3DFrom_"+org+"_"+pkg;
			RiseSdk.Instance.GetApp (referrer);
		}
	}

	/// <summary>
	/// Waits five seconds for the server callback, then falls back to the extra data the SDK
	/// already holds, so initdata still runs when no callback arrives; a later callback is ignored.
	/// </summary>
	IEnumerator Start()
	{
		RiseSdkListener.OnReceiveServerExtra += ReadRawJsonData;
		yield return new WaitForSeconds (5);
		RiseSdkListener.OnReceiveServerExtra -= ReadRawJsonData;
		if (!ReadNewJsoned)
			initdata(RiseSdk.Instance.GetExtraData());

	}

	IEnumerator StartOther()
	{

		if (!IsABCAR)
		{
			// Only the scene bundle is checked; the manifest files are not rechecked, and when the
			// bundle is missing the four files are copied one after another.
			if(!IsResLoaded())
			{
				CreateAllDir ();
				loadUrlName ();
					for(int i =0;i<Tosdcardfilename.Count;i++)
					{
						yield return StartCoroutine (loadasset(Orgpath+Tosdcardfilename[i],DestinationPathinSdcard,Tosdcardfilename[i]));
					}
			}
			OpenMainPkg ();
			// Started by name, so it can be stopped with StopCoroutine("loadGetNewScene").
			yield return StartCoroutine ("loadGetNewScene");
		}
		else
		{
			// Car mode copies one file, the bundle named AbpkgName, into the .xxracingzz folder.
			if(!IsABCarResLoaded())
				yield return StartCoroutine (loadasset(Orgpath,DestinationPathinSdcard,AbpkgName));
			OpenMainPkg ();
			yield return StartCoroutine ("loadGetNew");
		}
		// If the main package is installed, OpenMainPkg has just launched it and this app exits
		// after loading.
		if (RiseSdk.Instance.HasApp (pkgName))
			Application.Quit ();
		yield return null;
	}
		

	private void ReadRawJsonData(string json)
	{
		// The flag is set before parsing, so Start will not parse the stored fallback as well.
		ReadNewJsoned = true;
		initdata (json);
	}

	private void initdata(string json)
	{
		JSONObject jsonData = new JSONObject(json);
		// A missing or invalid AbName keeps the previous bundle name instead of being joined into
		// paths.
		string abName = jsonData.GetField("AbName").str;
		if (IsPlainFileName(abName))
			AbpkgName = abName;
		pkgName = jsonData.GetField("MainPkgName").str;
		// The JSON number is truncated toward zero, so 12.9 becomes 12.
		tryPlayTime = (int)jsonData.GetField("TryPlayTime").n;
		MainList = jsonData["MainList"].list;

		if (IsABCAR)
		{
			// CarRange "3" loads the Resources sprite at RaceFieldTextures/CarRank/Range3.
			string Range = "RaceFieldTextures/CarRank/Range" + jsonData.GetField("CarRange").str;
			RangeCar.sprite = Instantiate(Resources.Load(Range, typeof(Sprite))) as Sprite;
			name.text = jsonData.GetField ("name").str;
			SetCarX (jsonData.GetField ("topSpeed").f, jsonData.GetField ("acc").f, jsonData.GetField ("nosSpeed").f,jsonData.GetField ("handle").f);
			// The same stats are also stored in the first entry of XGameConfigs.instance.cars.
			XGameConfigs.instance.cars [0].topSpeed = jsonData.GetField ("topSpeed").f;
			XGameConfigs.instance.cars [0].acc = jsonData.GetField ("acc").f;
			XGameConfigs.instance.cars [0].nosSpeed = jsonData.GetField ("nosSpeed").f;
			XGameConfigs.instance.cars [0].handle = jsonData.GetField ("handle").f;
			XGameConfigs.instance.cars [0].name = jsonData.GetField ("name").str;

		}

		if (!IsABCAR) {
			// jar:file URLs read entries inside the APK; non-car mode points at the bundle's
			// AssetBundles/Android folder, mirrored under .xxracingzz on external storage.
			Orgpath = @"jar:file://" + Application.dataPath + @"!/assets/" + AbpkgName + @"/AssetBundles/Android/";
			DestinationPathinSdcard = destinationDir + @".xxracingzz/" + AbpkgName + @"/AssetBundles/Android/";
		} else {
			// Car mode points at the single bundle file and copies it straight into .xxracingzz.
			Orgpath = @"jar:file://" + Application.dataPath + @"!/assets/" + AbpkgName;
			DestinationPathinSdcard = destinationDir+@".xxracingzz/";
		}
		// Started last so the paths above are set before StartOther reads them.
		StartCoroutine ("StartOther");
	}
		


	IEnumerator loadasset(string url, string destinationpath,string filename)
	{
		// On a load error nothing is written and the coroutine ends quietly, so StartOther carries
		// on regardless.
		WWW w = new WWW(url);
		yield return w;
		if (w.isDone && w.error == null)
		{
			byte[] model = w.bytes;
			CreateModelFile(destinationpath, filename, model, model.Length);
		}
	}

	/// <summary>
	/// Accepts one path segment only: "car_x" passes, while null, "", ".", "..", "a/b", "a\b" or
	/// names with invalid file characters fail.
	/// </summary>
	private static bool IsPlainFileName(string value)
	{
		return !string.IsNullOrEmpty(value)
			&& value != "." && value != ".."
			&& value.IndexOf('/') < 0 && value.IndexOf('\\') < 0
			&& value.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
	}

	void CreateModelFile(string path, string name, byte[] info, int length)
	{
		// The same check guards the file name, so a name cannot climb out of the destination
		// folder.
		if (!IsPlainFileName(name))
			return;
		FileInfo file = new FileInfo(path + "//" + name);
		if (file.Exists)
		{
			file.Delete();
		}
		using (Stream stream = file.Create())
			stream.Write(info, 0, length);
	}

	void CreateAllDir()
	{
		// Creates each level of the non-car destination path, matching DestinationPathinSdcard.
		CreateDir (destinationDir);
		CreateDir (destinationDir+@".xxracingzz/");
		CreateDir (destinationDir+@".xxracingzz/"+AbpkgName+@"/"); 
		CreateDir (destinationDir+@".xxracingzz/"+AbpkgName+@"/AssetBundles/");
		CreateDir (destinationDir+@".xxracingzz/"+AbpkgName+@"/AssetBundles/Android/");
	}

	void CreateDir(string Dir)
	{
		if(!Directory.Exists(Dir))
			Directory.CreateDirectory(Dir);
	}
		
	void loadUrlName()
	{
		// Each call appends, so it runs once: the two Android manifest bundle files, then the
		// scene bundle and its manifest, named from lowercased AbpkgName, "race_scenes_" and
		// config value 9.
		Tosdcardfilename.Add (@"Android");
		Tosdcardfilename.Add (@"Android.manifest");
		Tosdcardfilename.Add (AbpkgName.ToLower()+@"race_scenes_" + RiseSdk.Instance.GetConfig (9));
		Tosdcardfilename.Add (AbpkgName.ToLower()+@"race_scenes_" + RiseSdk.Instance.GetConfig (9)+@".manifest");
	}
		

	bool IsResLoaded()
	{
		// Same file name as the third entry added by loadUrlName.
		return File.Exists (DestinationPathinSdcard + AbpkgName.ToLower() + "race_scenes_" + RiseSdk.Instance.GetConfig (9));
	}
	bool IsABCarResLoaded()
	{
		// Also creates the two folders the car bundle is copied into, so the copy has a
		// destination.
		CreateDir (destinationDir);
		CreateDir (destinationDir+@".xxracingzz/");
		return File.Exists (DestinationPathinSdcard + AbpkgName);
	}
	public IEnumerator loadGetNew()
	{
		// Loads the lowercased bundle from the APK with cache version 0; a failed load logs, stops
		// and leaves Loading shown.
		string path = @"jar:file://" + Application.dataPath + @"!/assets/" +AbpkgName.ToLower();
		WWW carwww = WWW.LoadFromCacheOrDownload(path, 0);
		yield return carwww;
		if (carwww.error != null)
		{
			Debug.LogError ("Load Bundle Faile "+path+" Error Is "+carwww.error);
			yield break;
		}
		GameObject abcar = UnityEngine.Object.Instantiate (carwww.assetBundle.LoadAsset (AbpkgName) as GameObject);
		curCar = abcar;
		if(abcar!=null)
		{
			CurCarColor = abcar.transform.Find ("Meshes/Body").GetComponent<MeshRenderer> ().material.color;
		}
		// The low-poly asset name drops the last four characters and adds "race": "car_12c_show"
		// becomes "car_12c_race"; a name shorter than four characters throws.
		XGameConfigs.instance.cars [0].lowpoly = carwww.assetBundle.LoadAsset (AbpkgName.Substring (0, AbpkgName.Length - 4)+@"race") as GameObject;
		abcar.transform.parent = carRoot;
		// Unload(false) frees the bundle but keeps the instantiated car and loaded assets.
		carwww.assetBundle.Unload (false);
		Loading.SetActive (false);
		// The car starts off to the side, turned 208 degrees, then tweens to the root origin in
		// 0.5 s; dragging and its projector are enabled only when the tween completes.
		abcar.transform.localPosition = new Vector3 (-1.5f, 0f, 9f);
		abcar.transform.localEulerAngles = new Vector3 (0, 208, 0);
		abcar.GetComponentInChildren<Projector> ().enabled = false;
		Go.to (abcar.transform, 0.5f, new GoTweenConfig ().localPosition (new Vector3 (0, 0, 0)))
			.setOnCompleteHandler (c => {CarRoot.GetComponent<DragRotate> ().enabled = true;abcar.GetComponentInChildren<Projector> ().enabled = true; });
	}
	void Update()
	{
		// The Android back button arrives as KeyCode.Escape.
		if (Application.platform == RuntimePlatform.Android&&Input.GetKeyDown(KeyCode.Escape))  
		{    
			RiseSdk.Instance.OnExit();
		}  
	}

	void SetCarX(float topSpeed,float acc,float nosSpeed,float handle)
	{
		// Each bar fills by value over a fixed maximum of 500, 2, 50 and 35; topSpeed 250 fills
		// half. The sibling NUM text shows the raw value.
		XcarPrc [0].fillAmount = topSpeed / 500;
		XcarPrc [0].transform.parent.Find ("NUM").GetComponent<Text> ().text = topSpeed.ToString ();
		XcarPrc [1].fillAmount = acc / 2;
		XcarPrc [1].transform.parent.Find ("NUM").GetComponent<Text> ().text = acc.ToString ();
		XcarPrc [2].fillAmount = nosSpeed / 50;
		XcarPrc [2].transform.parent.Find ("NUM").GetComponent<Text> ().text = nosSpeed.ToString ();
		XcarPrc [3].fillAmount = handle / 35;
		XcarPrc [3].transform.parent.Find ("NUM").GetComponent<Text> ().text = handle.ToString ();
	}

	public IEnumerator loadGetNewScene()
	{
		// These objects and the loader created below survive later scene loads.
		DontDestroyOnLoad (Global);
		DontDestroyOnLoad (UIpanel);
		DontDestroyOnLoad (this.gameObject);
		yield return new WaitForSeconds (0.5f);
		// Creates a loader object with a LoadScenes component, then runs StartLoad with the bundle
		// name.
		GameObject go = new GameObject ("abload", typeof(LoadScenes));
		DontDestroyOnLoad (go);
		yield return StartCoroutine (LoadScenes.Instance.StartLoad (AbpkgName));
		yield return null;
	}

	public void OnloadGetabScene()
	{
		// Shows Loading and keeps the shared objects alive while China_01 loads asynchronously.
		Loading.SetActive (true);
		DontDestroyOnLoad (Global);
		DontDestroyOnLoad (UIpanel);
		DontDestroyOnLoad (this.gameObject);
		Application.LoadLevelAsync("China_01");
	}

	private void OpenMainPkg()
	{
		// Prefers pkgName; otherwise launches the first installed MainList entry in list order,
		// and does nothing if none is installed.
		if (RiseSdk.Instance.HasApp (pkgName))
		{
			RiseSdk.Instance.LaunchApp (pkgName);
		}
		else
		{
			for (int i = 0; i < MainList.Count; i++) {
				if (RiseSdk.Instance.HasApp (MainList[i].str)) {
					RiseSdk.Instance.LaunchApp (MainList[i].str);
					break;
				}
			}
		}
	}

}
