// Stand-in for the web view plug-in's WebViewObject: no native web view here, so it keeps the URL, visibility and margins it is given and draws nothing.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    Action<string> callback;

    public string url { get; private set; }
    public bool visibility { get; private set; }
    public int marginLeft { get; private set; }
    public int marginTop { get; private set; }
    public int marginRight { get; private set; }
    public int marginBottom { get; private set; }

    public void Init(Action<string> cb)
    {
        callback = cb;
    }

    public void SetCallback(Action<string> cb)
    {
        callback = cb;
    }

    public void LoadURL(string url)
    {
        this.url = url;
    }

    public void SetVisibility(bool v)
    {
        visibility = v;
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
        marginLeft = left;
        marginTop = top;
        marginRight = right;
        marginBottom = bottom;
    }

    public void EvaluateJS(string js)
    {
        // No page runs here, so there is nothing to evaluate the script in.
    }
}
