/*
 * Pairs a prefab's path and GUID with the GameObject once it is assigned; isLoaded is true exactly
 * when loadedPrefab is non-null. LinksToGuids collects the GUIDs from an array of links.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class PrefabLink
{
    public string path;
    public string guid;
    public GameObject loadedPrefab;

    public PrefabLink()
    {
        path = null;
        guid = null;
    }

    public PrefabLink(string path, string guid)
    {
        this.path = path;
        this.guid = guid;
    }

    public bool isLoaded
    {
        get { return loadedPrefab != null; }
    }

    public static string[] LinksToGuids(PrefabLink[] links)
    {
        List<string> guids = new List<string>();
        foreach (PrefabLink link in links)
        {
            // Null links are skipped, so the result can be shorter than the input; a link with a
            // null guid still adds a null entry.
            if (link == null)
            {
                continue;
            }

            guids.Add(link.guid);
        }

        return guids.ToArray();
    }
}
