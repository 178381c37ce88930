/*
 * Tests how DisplaySizeObtainer.GetMIDletDisplay picks a MIDlet's screen size and reports where
 * the size came from, as a (width, height, source) tuple. Manifest keys beat the file name, the
 * file name supplies sizes through several patterns, and otherwise the default is used. Most cases
 * pass a null config, which still yields a 360×640 default. The last test writes new defaults
 * through MLConfig into a temp folder and reads them back through a fresh MLConfig.
 */
using MahoLator.Game.Utils;
using osu.Framework.Platform;
using Xunit;

namespace MahoLator.Game.Tests;

public class DisplaySizeTests
{
    /// <summary>
    /// Shared empty manifest that no test changes, so file name rules alone decide.
    /// </summary>
    private static readonly Dictionary<string, string> no_manifest = new();

    [Fact]
    public void ManifestSizeWinsOverFileName()
    {
        var manifest = new Dictionary<string, string>
        {
            ["Nokia-MIDlet-Original-Display-Size"] = "176,208",
            ["SEMC-Screen-Size"] = "240, 320",
        };

        // With both keys set, the SEMC size wins over the Nokia one, and either wins over the
        // 640x360 in the file name; the value "240, 320" with a space parses like "176,208".
        Assert.Equal((240, 320, DisplaySizeSource.ManifestSEMC), DisplaySizeObtainer.GetMIDletDisplay("game_640x360.jar", manifest, null!));
        manifest.Remove("SEMC-Screen-Size");
        Assert.Equal((176, 208, DisplaySizeSource.ManifestNokia), DisplaySizeObtainer.GetMIDletDisplay("game_640x360.jar", manifest, null!));
    }

    /// <summary>
    /// The cases cover a size written with _ or *, sizes taken from a single number, a phone model
    /// name, and a name with no hint, which falls to the default.
    /// </summary>
    [Theory]
    [InlineData("game_640x360.jar", 640, 360, DisplaySizeSource.FileNameExplicit)]
    [InlineData("game 176*220.jar", 176, 220, DisplaySizeSource.FileNameExplicit)]
    [InlineData("game_2x3_320.jar", 320, 240, DisplaySizeSource.FileNameImplicit)]
    [InlineData("game_240.jar", 240, 320, DisplaySizeSource.FileNameImplicit)]
    [InlineData("game_N80.jar", 352, 416, DisplaySizeSource.FileNameModel)]
    [InlineData("game.jar", 360, 640, DisplaySizeSource.Default)]
    public void FileNameRules(string fileName, int w, int h, DisplaySizeSource source)
    {
        Assert.Equal((w, h, source), DisplaySizeObtainer.GetMIDletDisplay(fileName, no_manifest, null!));
    }

    [Fact]
    public void DefaultComesFromSavedConfig()
    {
        // The finally block removes the folder even when an assertion fails.
        string dir = Directory.CreateTempSubdirectory("ml-config-").FullName;
        try
        {
            var storage = new NativeStorage(dir);
            var config = new MLConfig(storage);
            Assert.Equal((360, 640, DisplaySizeSource.Default), DisplaySizeObtainer.GetMIDletDisplay("game.jar", no_manifest, config));

            config.SetValue(MLGlobalSetting.MIDletDefaultWidth, 480);
            config.SetValue(MLGlobalSetting.MIDletDefaultHeight, 800);
            config.Save();
            // Save writes MLConfig.ini into the storage folder, and the raw text shows the new
            // width.
            Assert.Contains("MIDletDefaultWidth = 480", File.ReadAllText(Path.Combine(dir, "MLConfig.ini")));

            // A new MLConfig on the same storage must read the saved file, so the 480×800 default
            // survives a reload.
            var reloaded = new MLConfig(storage);
            Assert.Equal((480, 800, DisplaySizeSource.Default), DisplaySizeObtainer.GetMIDletDisplay("game.jar", no_manifest, reloaded));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }
}
