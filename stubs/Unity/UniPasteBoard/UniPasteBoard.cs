// Stand-in for the UniPasteBoard clipboard plug-in: an in-process clipboard.
public class UniPasteBoard
{
    static string clipboard = "";

    public static void SetClipBoardString(string text)
    {
        clipboard = text;
    }

    public static string GetClipBoardString()
    {
        return clipboard;
    }
}
