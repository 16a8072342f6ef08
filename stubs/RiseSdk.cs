// Stand-in for the RiseSdk ad SDK, not rebuilt: it holds what the start gives it and records what the app asks.
using System;
using System.Collections.Generic;

public class RiseSdk {
	public static RiseSdk Instance = new RiseSdk ();
	public List<string> installedApps = new List<string> ();
	public Dictionary<int, string> configs = new Dictionary<int, string> ();
	public string extraData, launchedApp, storeReferrer;
	public bool exitCalled;

	public void Init () { }
	public bool HasApp (string packageName) => installedApps.Contains (packageName);
	public string GetConfig (int id) => configs.TryGetValue (id, out string value) ? value : "";
	public string GetExtraData () => extraData;
	public void LaunchApp (string packageName) => launchedApp = packageName;
	public void GetApp (string referrer) => storeReferrer = referrer;
	public void OnExit () => exitCalled = true;
}

public static class RiseSdkListener {
	public static event Action<string> OnReceiveServerExtra;
	// Only the stand-in has these: the server's extra data arriving, and a fresh SDK.
	public static void ReceiveServerExtra (string json) => OnReceiveServerExtra?.Invoke (json);
	public static void Reset () {
		OnReceiveServerExtra = null;
		RiseSdk.Instance = new RiseSdk ();
	}
}
