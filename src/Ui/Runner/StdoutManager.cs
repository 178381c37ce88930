/*
 * Turns UTF-8 output bytes into lines. Bytes are decoded one at a time into a growing char buffer,
 * and each completed line is raised through OnNewLine and appended to Log.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace MahoLator.Game.Ui.Runner;

public class StdoutManager
{
    private char[] buffer = new char[65536];
    private readonly byte[] tempInputBuf = new byte[1];
    private readonly Decoder decoder = Encoding.UTF8.GetDecoder();
    private int charsCount;
    public readonly List<string> Log = [];
    public string CurrentLogLine => new(buffer, 0, charsCount);

    public event Action<string>? OnNewLine;

    public void OnNewByte(byte b)
    {
        tempInputBuf[0] = b;
        // A line longer than the buffer grows it, so the decoder always has room for its chars.
        if (charsCount + decoder.GetCharCount(tempInputBuf, 0, 1) > buffer.Length)
            Array.Resize(ref buffer, buffer.Length * 2);
        var result = decoder.GetChars(tempInputBuf, 0, 1, buffer, charsCount);
        charsCount += result;
        // The '\n' itself is dropped from the line, but a '\r' before it stays. A partial
        // multibyte character yields 0 chars and waits for its next byte.
        if (result != 0 && buffer[charsCount - 1] == '\n')
        {
            string s = new(buffer, 0, charsCount - 1);
            charsCount = 0;
            OnNewLine?.Invoke(s);
            Log.Add(s);
        }
    }
}
