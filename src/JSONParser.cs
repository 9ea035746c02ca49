/*
 * Loads a JSON text asset from Resources, keeps both the raw text and the LitJson tree, and offers
 * typed lookups by key. Each getter first checks with exists that the key is present, then checks
 * the value's JSON type. A key that is absent or of the wrong type yields a fallback (empty
 * string, 0, false or null) rather than an exception. getListKeyValuePair turns an array of small
 * objects into display strings.
 */
using UnityEngine;
using UnityEngine.Analytics;
using LitJson;
using System.Collections;
using System.Collections.Generic;


public class JSONParser
{
    public string rawJson;
    public JsonData parsedJson;

    /// <summary>
    /// The filename is a Resources path without an extension; the asset is parsed once here.
    /// </summary>
    public JSONParser(string filename)
    {
        string json;

        var jsonTextFile = Resources.Load<TextAsset>(filename);
        json = jsonTextFile.text;

        rawJson = json;
        parsedJson = JsonMapper.ToObject(json);

        // The asset can be unloaded because the text has already been copied into rawJson and
        // parsed.
        Resources.UnloadAsset(jsonTextFile);

    }

    public void DebugJSON()
    {
        printJSON(parsedJson);
    }

    /// <summary>
    /// Within an object, only members whose values are arrays are visited. Each element is printed
    /// recursively between start and end markers, so scalar members of an object produce no log
    /// line.
    /// </summary>
    private void printJSON(JsonData jsonData)
    {
        if (jsonData.IsObject)
        {
            foreach (string key in jsonData.Keys)
            {
                if (jsonData[key].IsArray)
                {
                    Debug.Log("Array: Key: " + key+" ++++++++++");
                    for (int i = 0; i < jsonData[key].Count; i++)
                    {
                        printJSON(jsonData[key][i]);
                    }
                    Debug.Log("Array: Key: " + key+" ----------");
                }
            }
        }
        else if (jsonData.IsString)
        {
            Debug.Log("String: Value:" + jsonData);
        }
        else if (jsonData.IsInt)
        {
            Debug.Log("Int: Value:" + jsonData);
        }
        else if (jsonData.IsDouble)
        {
            Debug.Log("Double: Value:" + jsonData);
        }
        else if (jsonData.IsBoolean)
        {
            Debug.Log("Boolean: Value:" + jsonData);
        }
        else { Debug.Log("Unknown: Value:" + jsonData); }
    }

    public bool exists(JsonData jsonData, string key)
    {
        if (jsonData != null)
        {
            // The cast works because LitJson's JsonData implements IDictionary, and Contains tests
            // the object's keys.
            if (((IDictionary)jsonData).Contains(key))
            {
                return true;
            }
        }
        return false;
    }

    public string getString(JsonData jsonData, string key)
    {
        if (exists(jsonData, key) && jsonData[key].IsString)
        {
            return jsonData[key].ToString();
        }
        else
        {
            return string.Empty;
        }
    }

    public float getFloat(JsonData jsonData, string key)
    {
        // Only values stored as doubles are read; an integer such as {"a": 2} fails IsDouble, so
        // getFloat returns 0 for it.
        if (exists(jsonData, key) && jsonData[key].IsDouble)
        {
            return float.Parse(jsonData[key].ToString());
        }
        else
        {
            return 0;
        }
    }

    public bool getBool(JsonData jsonData, string key)
    {
        if (exists(jsonData, key) && jsonData[key].IsBoolean)
        {
            return bool.Parse(jsonData[key].ToString());
        }
        else
        {
            return false;
        }
    }

    public int getInt(JsonData jsonData, string key)
    {
        if (exists(jsonData, key) && jsonData[key].IsInt)
        {
            return int.Parse(jsonData[key].ToString());
        }
        else
        {
            return 0;
        }
    }

    public JsonData getObject(JsonData jsonData, string key)
    {
        if (exists(jsonData, key) && jsonData[key].IsObject)
        {
            return jsonData[key];
        }
        else
        {
            return null;
        }
    }

    public bool isArray(JsonData jsonData, string key)
    {
        if (exists(jsonData, key) && jsonData[key].IsArray)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Every element is turned into a string with ToString, whatever its JSON type.
    /// </summary>
    public List<string> getArray(JsonData jsonData, string key)
    {
        if (exists(jsonData, key) && jsonData[key].IsArray)
        {
            JsonData jsonDataArray = jsonData[key];

            List<string> strings = new List<string>();
            for (int i = 0; i < jsonDataArray.Count; i++)
            {
                strings.Add(jsonDataArray[i].ToString());
            }
            return strings;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Expects an array of objects and emits one string per key of each object. For example,
    /// [{"1":"Yes"}] gives "1. Yes" with prependKey and "Yes" without it. Values that are not
    /// strings come through as empty strings because they go through getString.
    /// </summary>
    public List<string> getListKeyValuePair(JsonData jsonData, string key, bool prependKey = false, string keySeperator = ". ", bool keyOnly = false)
    {
        if (exists(jsonData, key) && jsonData[key].IsArray)
        {
            JsonData jsonDataArray = jsonData[key];

            List<string> strings = new List<string>();
            for (int i = 0; i < jsonDataArray.Count; i++)
            {

                foreach (string k in jsonDataArray[i].Keys)
                {

                    string v = getString(jsonDataArray[i], k);
                    // keyOnly takes precedence over prependKey, and in that case keySeperator is
                    // ignored.
                    if (keyOnly)
                    {
                        strings.Add(k);
                    }
                    else if (prependKey)
                    {
                        strings.Add(k + keySeperator + v);
                    }
                    else
                    {
                        strings.Add(v);
                    }

                }
            }
            return strings;
        }
        else
        {
            return null;
        }
    }
}
