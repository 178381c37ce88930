/*
 * Front screen for real-time attack runs of one MIDlet. Before a run it shows a start button when
 * the MIDlet is in strict mode, or otherwise a link to its setup screen. Once a pushed loader has
 * started and returned, resuming instead offers to run again or to export the run. Each run uses a
 * detached MIDlet with compilation disabled and a new VirtualRms. The export writes snapshots of
 * the store from before and after the run, plus the router's timeline. The loader field ties
 * runRta, OnResuming and exportData together.
 */
using System;
using System.IO;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Input;
using MahoLator.Game.Models;
using MahoLator.Game.Ui.Loader;
using MahoLator.Game.Ui.MIDletSetup;
using MahoTrans.ToolkitImpls.Rms;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Localisation;
using osu.Framework.Screens;

namespace MahoLator.Game.Ui.RunAs;

public partial class RtaRunScreen(DatabasedMIDletInfo midlet) : ScreenWithHeader<RunnerKeyBindings>
{
    protected override string Title => midlet.DisplayableName.Value;

    /// <summary>
    /// Set by runRta and read on resuming and during export; null until the first run.
    /// </summary>
    private LoaderScreen? loader;

    [BackgroundDependencyLoader]
    private void load()
    {
        loadRtaPanel();
    }

    private void loadRtaPanel()
    {
        var section = new BelleSection { Text = "RTA mode" };
        Content.Child = section;

        if (midlet.StrictMode)
        {
            section.Children =
            [
                new TextFlowContainer(_ => { })
                {
                    RelativeSizeAxes = Axes.X,
                    AutoSizeAxes = Axes.Y,
                    Text = "Disables most emulator features and optimizes it for real-time attack."
                },
                new OkBelleButton
                {
                    RelativeSizeAxes = Axes.X,
                    Height = 40,
                    Text = "Start",
                    Action = runRta
                }
            ];
        }
        else
        {
            // Returning from the setup screen goes through OnResuming, which rebuilds this panel
            // and reads StrictMode again.
            section.Children =
            [
                new TextFlowContainer(_ => { })
                {
                    RelativeSizeAxes = Axes.X,
                    AutoSizeAxes = Axes.Y,
                    Text = "RTA can be started only in strict mode. Please reconfigure the MIDlet."
                },
                new OkBelleButton
                {
                    RelativeSizeAxes = Axes.X,
                    Height = 40,
                    Text = "Go to settings",
                    Action = () => this.Push(new MIDletSetupScreen(midlet))
                }
            ];
        }
    }

    public override void OnResuming(ScreenTransitionEvent e)
    {
        base.OnResuming(e);

        // Started is checked, not just a non-null loader, so a loader that was pushed but never
        // started falls back to the normal panel.
        if (loader?.Started == true)
        {
            Content.Child = new BelleSection
            {
                Text = "RTA mode",
                Children =
                [
                    new BindingBelleButton<RunnerAction>(RunnerAction.Reset)
                    {
                        RelativeSizeAxes = Axes.X,
                        Height = 40,
                        Text = "Run again",
                        Action = runRta
                    },
                    new BindingBelleButton<RunnerAction>(RunnerAction.SaveState)
                    {
                        RelativeSizeAxes = Axes.X,
                        Height = 40,
                        Text = "Export timeline",
                        Action = exportData
                    }
                ]
            };
        }
        else
        {
            loadRtaPanel();
        }
    }

    private void exportData()
    {
        // Runs on the scheduler after 100 ms; each export gets its own directory named with the
        // MIDlet name and tick count, holding three files.
        Scheduler.AddDelayed(() =>
        {
            var storage = Host.Storage.GetStorageForDirectory("exports");
            var runStorage = storage.GetStorageForDirectory($"RTA_{midlet.DisplayableName.Value}_{DateTime.Now.Ticks}");

            using (var stream = runStorage.GetStream("rs_before.mlrs", FileAccess.Write, FileMode.Create))
                VirtualRmsUtils.Write(loader!.RecordStoreOnStart.TakeSnapshot(), stream);

            using (var stream = runStorage.GetStream("rs_after.mlrs", FileAccess.Write, FileMode.Create))
                VirtualRmsUtils.Write(((ISnapshotableRecordStore)loader!.RecordStore).TakeSnapshot(), stream);

            using (var stream = runStorage.GetStream("timeline.mltl", FileAccess.Write, FileMode.Create))
                loader.Router.TakeSnapshot(stream);

            runStorage.PresentExternally();
        }, 100);
    }

    private void runRta()
    {
        // Compilation is changed on the object returned by Detach, not on midlet itself.
        var modifiedMidlet = midlet.Detach();
        modifiedMidlet.Compilation.Value = CompilationMode.Disabled;
        loader = new LoaderScreen(new MIDletIntent(modifiedMidlet)
        {
            RtaMode = true,
            RecordStore = new VirtualRms()
        });

        this.Push(loader);
    }
}
