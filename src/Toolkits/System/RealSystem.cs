/*
 * Routes Java console output to a single byte-level event: standard output, standard error and
 * exception reports all raise OnStdoutPrint, and nothing is printed when no handler is attached.
 * It also answers a fixed set of system properties and reports UTC as the time zone.
 */
using System.Text;
using MahoTrans.Abstractions;
using MahoTrans.Runtime;
using MahoTrans.Runtime.Exceptions;
using MahoTrans.Utils;

namespace MahoLator.Game.Toolkits.System;

public class RealSystem : ISystem
{
    public event Action<byte>? OnStdoutPrint;

    public void PrintException(Reference t)
    {
        java.lang.Throwable th = t.As<java.lang.Throwable>();
        
        if (OnStdoutPrint == null)
            return;

        foreach (byte b in Encoding.UTF8.GetBytes(th.ToString()))
        {
            OnStdoutPrint(b);
        }
        OnStdoutPrint((byte)'\n');

        // Frames are indented four spaces and prefixed with "at"; when the throwable came from
        // ThrowSource.MRE every frame is printed, otherwise only JavaStackFrame entries.
        foreach (IMTStackFrame frame in th.StackTrace.Where(x => th.Source == ThrowSource.MRE || x is JavaStackFrame))
        {
            OnStdoutPrint((byte)' ');
            OnStdoutPrint((byte)' ');
            OnStdoutPrint((byte)' ');
            OnStdoutPrint((byte)' ');
            OnStdoutPrint((byte)'a');
            OnStdoutPrint((byte)'t');
            OnStdoutPrint((byte)' ');
            foreach (byte b in Encoding.UTF8.GetBytes(frame.ToString()!))
            {
                OnStdoutPrint(b);
            }
            OnStdoutPrint((byte)'\n');
        }
    }

    public void PrintOut(byte b)
    {
        OnStdoutPrint?.Invoke(b);
    }

    public void PrintErr(byte b)
    {
        OnStdoutPrint?.Invoke(b);
    }

    /// <summary>
    /// Any other property name yields null.
    /// </summary>
    public string? GetProperty(string name) => name switch {
        "microedition.platform" => "MahoLator",
        "microedition.encoding" => "UTF-8",
        "microedition.configuration" => "CLDC-1.1",
        "microedition.profiles" => "MIDP-2.1",
        "microedition.locale" => "en_US",
        "java.version" => "1.3",
        "java.vendor" => "syronia",
        "os.name" => "CLR",
        "os.version" => "6.0",
        "line.separator" => "\n",
        _ => null
    };

    public string TimeZone => "UTC";
}
