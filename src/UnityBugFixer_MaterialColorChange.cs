/*
 * Applies a colour to the shader property named by the enum text, either _Color or _TintColor. The
 * colour goes into the material once at Start and is pushed again through a property block before
 * every render.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class UnityBugFixer_MaterialColorChange : MonoBehaviour
{
    public enum PropertyType {        
        _Color, _TintColor
    }

    public Color color;

    public PropertyType shaderPropertyType = PropertyType._TintColor;

    private void Start()
    {
        this.GetComponent<Renderer>().material.SetColor(shaderPropertyType.ToString(), color);
    }

    void OnWillRenderObject()
    {
        var props = new MaterialPropertyBlock();
        props.AddColor(shaderPropertyType.ToString(), color);
        this.GetComponent<Renderer>().SetPropertyBlock(props);
    }
}
