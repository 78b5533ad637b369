/*
 * On Awake, asks the font to render ever longer prefixes of the sample text at size 256. It stops
 * when the font texture reaches the configured width and height, or when the text runs out.
 */
using UnityEngine;

public class FontWarmer : MonoBehaviour {
    [SerializeField] private Font font;
    [SerializeField] private int width;
    [SerializeField] private int height;

    private const string Sample = @"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz1234567890!#$%&'()-~|<>?*+あいうえおかきくけこさしすせそたちつてとなにぬねのはひふへほまみむめもやゆよわおん。";

    void Awake()
    {
        Warmup();
    }

    private void Warmup()
    {
        int size = 256;
        for (int k = 0; k < Sample.Length; k++)
        {
            // Checked before each request, so nothing is requested once the texture is already
            // large enough.
            if (font.material.mainTexture.width >= width &&
                font.material.mainTexture.height >= height)
            {
                break;
            }

            font.RequestCharactersInTexture(Sample.Substring(0, k), size);
        }
    }
}
