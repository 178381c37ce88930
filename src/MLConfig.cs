/*
 * Sets the default for every global setting kept in the INI file in host storage, so any key
 * missing from that file reads back as these values. Names for the background and the soundfont
 * default to empty, and the UI scale starts at 1.5 on macOS and at 1 elsewhere.
 */
using MahoLator.Game.Models;
using Newtonsoft.Json;
using osu.Framework;
using osu.Framework.Configuration;
using osu.Framework.Platform;

namespace MahoLator.Game;

public class MLConfig : IniConfigManager<MLGlobalSetting>
{
    public MLConfig(Storage storage)
        : base(storage)
    {
    }

    protected override void InitialiseDefaults()
    {
        SetDefault(MLGlobalSetting.BackgroundName, string.Empty);
        // LoadBackground multiplies the wallpaper colour by one minus this value, so 0.9 shows it
        // at 10% brightness.
        SetDefault(MLGlobalSetting.BackgroundDim, 0.9f);
        SetDefault(MLGlobalSetting.CommandsPlacement, CommandsPlacement.Classic);
        SetDefault(MLGlobalSetting.CommandLook, CommandLook.Icon);
        SetDefault(MLGlobalSetting.MIDletScreenTransparency, true);
        SetDefault(MLGlobalSetting.MIDletDefaultWidth, 360);
        SetDefault(MLGlobalSetting.MIDletDefaultHeight, 640);
        SetDefault(MLGlobalSetting.GamepadKind, GamepadKind.Generic);
        SetDefault(MLGlobalSetting.ForwardLogsToFile, true);
        SetDefault(MLGlobalSetting.ForwardLogsToConsole, false);
        SetDefault(MLGlobalSetting.ForwardLogsToClrDebugger, false);
        SetDefault(MLGlobalSetting.Sf2Name, string.Empty);
        SetDefault(MLGlobalSetting.UiScale, RuntimeInfo.OS == RuntimeInfo.Platform.macOS ? 1.5f : 1f);
        SetDefault(MLGlobalSetting.AutosizeMIDlet, true);
        SetDefault(MLGlobalSetting.MIDletScale, 1f);
        SetDefault(MLGlobalSetting.CheckUpdates, true);
    }
}
