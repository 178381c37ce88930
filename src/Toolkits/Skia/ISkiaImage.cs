/*
 * Abstracts a disposable Skia image exposing its size, mutability, alpha mode, a graphics context,
 * pixels and buffer.
 */
using System;
using SkiaSharp;

namespace MahoLator.Game.Toolkits.Skia;

public interface ISkiaImage : IDisposable
{
    int Width { get; }
    int Height { get; }
    bool Mutable { get; }
    bool PremultipliedAlpha { get; }

    SkiaGraphics ToGraphics();

    SKPixmap GetPixels();

    SkiaBuffer GetBuffer();
}
