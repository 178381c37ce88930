/*
 * Saves a SkiaImageToolkit's images and graphics to a zip archive and rebuilds them from it. Take
 * writes one raw pixel entry per image key, plus index.json with each image's size and mutable and
 * premultiplied flags. For each graphics, index.json also holds the key of the image it draws on,
 * its clip and its color. Restore clears the toolkit and recreates images before graphics, since
 * each graphics is rebuilt from its image key.
 */
using MahoLator.Game.Ui.Runner.Snapshots;
using MahoTrans.Utils;
using Newtonsoft.Json;
using SkiaSharp;
using System.IO.Compression;
using System.Text;

namespace MahoLator.Game.Toolkits.Skia;

public static class SkiaSnapshoter
{
	public static byte[] Take(this SkiaImageToolkit toolkit)
	{
		var json = new SkiaSnapshot
		{
			Images = [],
			Graphicses = []
		};

		foreach (var graphics in toolkit.Graphicses)
		{
			var canvas = graphics.Value.Canvas;
			// Finds the image whose canvas this graphics draws on; First throws if no image owns
			// that canvas.
			var canvasImage = toolkit.Images.First(x => x.Value is SkiaCanvas {Canvas: var d} && d == canvas).Key;
			json.Graphicses.Add(graphics.Key, new GraphicsSnapshot
			{
				H = canvasImage,
				Clip = graphics.Value.Clip,
				C = graphics.Value.DrawColor
			});
		}

		using var dataStream = new MemoryStream();
		// The archive is disposed before the stream is read so the zip is complete, and leaveOpen
		// keeps dataStream usable afterwards.
		using (var archive = new ZipArchive(dataStream, ZipArchiveMode.Create, true, Encoding.UTF8))
		{
			foreach (var image in toolkit.Images)
			{
				json.Images.Add(image.Key, new ImageSnapshot
				{
					W = image.Value.Width,
					H = image.Value.Height,
					M = image.Value.Mutable ? 1 : 0,
					P = image.Value.PremultipliedAlpha ? 1 : 0
				});
				using var data = image.Value.GetPixels();
				var span = data.GetPixelSpan();
				archive.AddEntry($"{image.Key}.bin", span);
			}
			archive.AddTextEntry("index.json", JsonConvert.SerializeObject(json));
		}

		dataStream.Position = 0;
		return dataStream.ToArray();
	}

	public static unsafe void Restore(this SkiaImageToolkit toolkit, Stream data)
	{
		toolkit.Images.Clear();
		toolkit.Graphicses.Clear();
		
		using var archive = new ZipArchive(data, ZipArchiveMode.Read, false, Encoding.UTF8);
		var json = JsonConvert.DeserializeObject<SkiaSnapshot>(archive.ReadTextEntry("index.json"));
		foreach (var image in json.Images)
		{
			var imageData = image.Value;
			var pixels = archive.ReadEntry($"{image.Key}.bin");
			ISkiaImage restoredImage;
			var alphaType = imageData.P == 1 ? SKAlphaType.Premul : SKAlphaType.Unpremul;
			// Mutable images are drawn into a fresh SkiaCanvas so they can be drawn on again; the
			// temporary bitmap is disposed once drawn.
			if (imageData.M == 1)
			{
				SkiaBitmap bitmap;
				// The pixel array is pinned only while the bitmap is constructed.
				fixed (byte* ptr = pixels)
				{
					bitmap = new SkiaBitmap(ptr, imageData.W, imageData.H, true,
						SKImageInfo.PlatformColorType != SKColorType.Bgra8888, alphaType);
				}

				var canvas = new SkiaCanvas(imageData.W, imageData.H);
				canvas.Canvas.DrawImage(bitmap.Image, 0, 0);
				restoredImage = canvas;
				bitmap.Dispose();
			}
			else
			{
				fixed (byte* ptr = pixels)
				{
					restoredImage = new SkiaBitmap(ptr, imageData.W, imageData.H, true,
						SKImageInfo.PlatformColorType == SKColorType.Bgra8888, alphaType);
				}
			}

			toolkit.Images.Add(image.Key, restoredImage);
		}

		foreach (var graphicsPair in json.Graphicses)
		{
			// All images are restored by now, as each graphics is rebuilt from the image named by
			// its key H.
			var graphics = toolkit.Images[graphicsPair.Value.H].ToGraphics();
			graphics.Toolkit = toolkit;
			graphics.Clip = graphicsPair.Value.Clip;
			graphics.DrawColor = graphicsPair.Value.C;
			
			toolkit.Graphicses.Add(graphicsPair.Key, graphics);
		}
	}

	public static void Restore(this SkiaImageToolkit toolkit, ISnapshotDataProvider data)
	{
		using var skia = data.ReadStream(SnapshotStream.Skia);
		toolkit.Restore(skia);
	}
}
