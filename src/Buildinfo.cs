using UnityEngine;
using System.Collections;
using System.Xml;
using System.IO;
using System;

public class Buildinfo : MonoBehaviour {

	private const string INFO_FILE = "buildinfo.xml";
	
	private static Hashtable info = new Hashtable();

    public IEnumerator LoadRoutine() {
        var filePath = Path.Combine(Application.streamingAssetsPath, INFO_FILE);

        if (!filePath.Contains("://")) {
            filePath = "file://" + filePath;
        }

        var www = new WWW(filePath);
        yield return www;

        if (www.error == null) {
            try {
                ParseXml(www.text);
            }
            catch (Exception e) {
                Debug.Log(e);
            }
        }

        www.Dispose();
    }

    private void ParseXml(string xmlText)
    {
		XmlDocument xml = new XmlDocument();
		// With no resolver, external entities and DTDs in the file are not fetched.
		xml.XmlResolver = null;
		
		try {		
			xml.LoadXml(xmlText);
		}
		catch {
			Debug.Log(INFO_FILE + " is invalid data");
			return ;			
		} 

		// Keys are the child names of the root element. Hashtable.Add throws on a duplicate name,
		// and LoadRoutine's catch only logs it, so any later keys are dropped.
		XmlNode infoNode = xml.DocumentElement;
		
		foreach (XmlNode node in infoNode.ChildNodes)
		{
			info.Add(node.Name, node.InnerText);
		}
    }

    /// <summary>
    /// Returns null for a missing key or before LoadRoutine has finished.
    /// </summary>
    public static string GetString(string key) {
        return (string)info[key];
    }
}
