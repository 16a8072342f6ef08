using UnityEngine;
using System.Collections;

public class LoadScenes : MonoBehaviour {
	public static LoadScenes Instance;

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Loads the race_scenes bundle that other_CommonUtil copied to the sdcard, then the level through
	/// other_CommonUtil.OnloadGetabScene; stops when the bundle can't be loaded.
	/// </summary>
	public IEnumerator StartLoad(string abName)
	{
		string path = @"file:///storage/emulated/0/.android/.xxracingzz/" + abName + @"/AssetBundles/Android/" + abName.ToLower() + @"race_scenes_" + RiseSdk.Instance.GetConfig (9);
		WWW scenewww = new WWW (path);
		yield return scenewww;
		if (scenewww.error != null || scenewww.assetBundle == null)
		{
			Debug.LogError ("Load Bundle Faile " + path + " Error Is " + scenewww.error);
			yield break;
		}
		other_CommonUtil.instance.OnloadGetabScene ();
	}
}
