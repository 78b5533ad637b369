/*
 * Before each render, sets the _MainTex offset and tiling on each of the renderer's first three
 * materials. Slot 0 takes offset and tiling, slot 1 takes offset2 and tiling2, and slot 2 takes
 * offset3 and tiling3.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class UnityBugFixer_MaterialTextureChange : MonoBehaviour
{
    public Vector2 offset = Vector2.zero;
    public Vector2 tiling = Vector2.one;

    public Vector2 offset2 = Vector2.zero;
    public Vector2 tiling2 = Vector2.one;

    public Vector2 offset3 = Vector2.zero;
    public Vector2 tiling3 = Vector2.one;

    private void Awake()
    {
    }

    void OnWillRenderObject()
    {
        if (renderer.materials == null)
        {
            return;
        }

        // A slot is skipped if the materials array is too short or the entry is null. Materials
        // after the third are never changed.
        if(0 < renderer.materials.Length)
        {
            if(renderer.materials[0] != null)
            {
                renderer.materials[0].SetTextureOffset("_MainTex", offset);
                renderer.materials[0].SetTextureScale("_MainTex", tiling);
            }
        }

        if (1 < renderer.materials.Length)
        {
            if (renderer.materials[1] != null)
            {
                renderer.materials[1].SetTextureOffset("_MainTex", offset2);
                renderer.materials[1].SetTextureScale("_MainTex", tiling2);
            }
        }

        if (2 < renderer.materials.Length)
        {
            if (renderer.materials[2] != null)
            {
                renderer.materials[2].SetTextureOffset("_MainTex", offset3);
                renderer.materials[2].SetTextureScale("_MainTex", tiling3);
            }
        }
    }
}
