// Stand-in for the NativeShare plugin (Unity can't run here): there is no share sheet, so Share logs the text and the files
// it was given as "[share] ...".
using System.Collections.Generic;
using UnityEngine;

public class NativeShare
{
    private string _text = "";
    private readonly List<string> _files = new List<string>();

    public NativeShare SetText(string text)
    {
        _text = text;
        return this;
    }

    public NativeShare AddFile(string filePath, string mime = null)
    {
        _files.Add(filePath);
        return this;
    }

    public void Share()
    {
        Debug.Log("[share] text: " + _text + (_files.Count > 0 ? " | files: " + string.Join(", ", _files) : ""));
    }
}
