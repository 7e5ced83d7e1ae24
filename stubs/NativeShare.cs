// Stand-in for the NativeShare plug-in (the phone's share sheet): Share prints what would be shared.
using System.Collections.Generic;

public class NativeShare
{
    private readonly List<string> _files = new List<string>();
    private string _text = "";
    private string _title = "";
    private string _subject = "";

    public NativeShare AddFile(string filePath)
    {
        _files.Add(filePath);
        return this;
    }

    public NativeShare SetText(string text)
    {
        _text = text;
        return this;
    }

    public NativeShare SetTitle(string title)
    {
        _title = title;
        return this;
    }

    public NativeShare SetSubject(string subject)
    {
        _subject = subject;
        return this;
    }

    public void Share()
    {
        // This only prints the values, whereas the plug-in opens the device's share sheet.
        System.Console.WriteLine("Share: files=[" + string.Join(", ", _files) + "] text=" + _text + " title=" + _title + " subject=" + _subject);
    }
}
