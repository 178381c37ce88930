/*
 * Works out a MIDlet's screen size from its manifest, its file name or the config, trying sources
 * in a fixed order and returning the first that gives a size with a tag naming that source.
 * Explicit manifest values beat file-name patterns, which beat known model names, which beat the
 * configured default.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace MahoLator.Game.Utils;

public class DisplaySizeObtainer
{
    public static readonly Dictionary<string, (int w, int h)> MODELS = new()
    {
        { "E5", (320, 240) },
        { "E6", (640, 480) },
        { "N80", (352, 416) },
    };

    public static (int w, int h, DisplaySizeSource src) GetMIDletDisplay(string fileName, Dictionary<string, string> manifest, MLConfig config)
    {
        // Values are split on a comma and trimmed, so "240, 320" gives 240×320. A value that is
        // not numeric makes int.Parse throw instead of falling back.
        if (manifest.TryGetValue("SEMC-Screen-Size", out string res))
        {
            string[] size = res.Split(',', StringSplitOptions.TrimEntries);
            int w = int.Parse(size[0]);
            int h = int.Parse(size[1]);

            return (w, h, DisplaySizeSource.ManifestSEMC);
        }

        if (manifest.TryGetValue("Nokia-MIDlet-Original-Display-Size", out res))
        {
            string[] size = res.Split(',', StringSplitOptions.TrimEntries);
            int w = int.Parse(size[0]);
            int h = int.Parse(size[1]);

            return (w, h, DisplaySizeSource.ManifestNokia);
        }

        // Only the first width-by-height pattern is used, with x, X or * as separator.
        // "game_240x320.jar" gives 240×320, but "a_100x200" fails the 128 minimum and falls
        // through to the checks below.
        var regex = new Regex("([\\d]+)(x|X|\\*)([\\d]+)");
        var match = regex.Match(fileName);
        if (match.Captures.Count == 1)
        {
            int w = int.Parse(match.Groups[1].ValueSpan);
            int h = int.Parse(match.Groups[3].ValueSpan);

            if (w >= 128 && h >= 128)
            {
                return (w, h, DisplaySizeSource.FileNameExplicit);
            }
        }

        // These substring checks run in this order, so "game_240.jar" gives 240×320, while the
        // "_220" and "_208" tags give 176-wide screens.
        if (fileName.Contains("_240"))
        {
            return (240, 320, DisplaySizeSource.FileNameImplicit);
        }

        if (fileName.Contains("_320"))
        {
            return (320, 240, DisplaySizeSource.FileNameImplicit);
        }

        if (fileName.Contains("_360"))
        {
            return (360, 640, DisplaySizeSource.FileNameImplicit);
        }

        if (fileName.Contains("_220"))
        {
            return (176, 220, DisplaySizeSource.FileNameImplicit);
        }

        if (fileName.Contains("_208"))
        {
            return (176, 208, DisplaySizeSource.FileNameImplicit);
        }

        if (fileName.Contains("_128"))
        {
            return (128, 160, DisplaySizeSource.FileNameImplicit);
        }

        foreach (var (model, (w, h)) in MODELS)
        {
            if (fileName.Contains(model))
            {
                return (w, h, DisplaySizeSource.FileNameModel);
            }
        }

        // With no config, 360×640 is returned, the same as the config's own default size.
        if (config == null)
        {
            return (360, 640, DisplaySizeSource.Default);
        }

        return (
            config.Get<int>(MLGlobalSetting.MIDletDefaultWidth),
            config.Get<int>(MLGlobalSetting.MIDletDefaultHeight),
            DisplaySizeSource.Default
        );
    }
}
