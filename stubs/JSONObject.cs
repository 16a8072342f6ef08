// Stand-in for the JSONObject Unity asset, not served: the members this project calls, parsed by LitJson.
using System.Collections.Generic;
using LitJson;

public class JSONObject {
	public string str;
	public float n;
	public List<JSONObject> list = new List<JSONObject> ();
	Dictionary<string, JSONObject> fields = new Dictionary<string, JSONObject> ();

	public JSONObject (string json) : this (JsonMapper.ToObject (json)) { }

	JSONObject (JsonData data) {
		// Booleans and null set nothing here, whereas the asset keeps a boolean in its b field.
		if (data.IsString)
			str = (string)data;
		else if (data.IsDouble)
			n = (float)(double)data;
		else if (data.IsInt || data.IsLong)
			n = (long)data;
		else if (data.IsArray)
			foreach (JsonData item in data)
				list.Add (new JSONObject (item));
		else if (data.IsObject)
			foreach (string key in data.Keys)
				fields[key] = new JSONObject (data[key]);
	}

	public float f => n;
	public JSONObject GetField (string name) => fields.TryGetValue (name, out JSONObject field) ? field : null;
	public JSONObject this[string name] => GetField (name);
}
