/*
 * Tracks the Java Displayable objects of the running program as C# screen models and keeps one of
 * them shown on the drawable display. Register picks a model class from the Java object's runtime
 * type, binds the model to the shared Size and stores it in Screens under an integer key wrapped
 * in a DisplayableHandle. Later calls address screens by that handle, and title, command and
 * content changes reach the drawable only for the current screen. Switching or resizing queues
 * callbacks on Router's queue, so Router must be assigned before either happens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MahoLator.Game.EventsV2;
using MahoLator.Game.EventsV2.Callbacks;
using MahoLator.Game.Graphics.Lcdui;
using MahoLator.Game.Graphics.Lcdui.Screens;
using MahoLator.Game.Models;
using MahoLator.Game.Toolkits.Skia;
using MahoTrans.Abstractions;
using MahoTrans.Handles;
using MahoTrans.Runtime;
using MahoTrans.Runtime.Errors;
using MahoTrans.Utils;
using osu.Framework.Bindables;
using osu.Framework.Graphics.Primitives;

namespace MahoLator.Game.Toolkits.Display;

public class DisplayManager : IDisplay
{
    private readonly DrawableDisplay drawable;
    private readonly SkiaImageToolkit imageToolkit;

    public bool IsDisplayShown;

    /// <summary>
    /// Handle of the shown screen, or null when nothing is shown; every lookup through it indexes
    /// Screens, so the handle must still be registered.
    /// </summary>
    private DisplayableHandle? current;

    public Dictionary<int, DisplayableModelBase> Screens = new();
    public EventRouterV2 Router = null!;
    public readonly Bindable<Vector2I> Size = new();

    public DisplayManager(DrawableDisplay drawable, SkiaImageToolkit imageToolkit, Bindable<Vector2I> initialSize)
    {
        this.drawable = drawable;
        this.imageToolkit = imageToolkit;
        Size.BindTo(initialSize);
    }

    /// <summary>
    /// Resizes the drawable, then tells only the current screen's Java object about the size; the
    /// event carries Size's value, not newW and newH, and nothing is queued when no screen is
    /// current.
    /// </summary>
    public void ApplyDisplayResize(int newW, int newH)
    {
        drawable.ApplyResize(newW, newH);
        var cur = CurrentObject;
        if (!cur.IsNull)
        {
            Router.CallbackQueue.Schedule(new ScreenResize(cur, Size.Value.X, Size.Value.Y));
        }
    }

    /// <summary>
    /// Wraps the reference as a Java Displayable and builds the matching model before storing it;
    /// an unsupported Java class throws from GetType, so nothing is stored in that case.
    /// </summary>
    public DisplayableHandle Register(Reference x)
    {
        var display = x.As<javax.microedition.lcdui.Displayable>();
        var type = GetType(display);

        var model = CreateFrom(display.This, type);

        return new DisplayableHandle(Screens.Push(model, 1));
    }

    /// <summary>
    /// GameCanvas is tested before Canvas, so the subclass is not reported as a plain Canvas.
    /// </summary>
    public static DisplayableType GetType(javax.microedition.lcdui.Displayable d) => d switch
    {
        javax.microedition.lcdui.game.GameCanvas _ => DisplayableType.GameCanvas,
        javax.microedition.lcdui.Canvas _ => DisplayableType.Canvas,
        javax.microedition.lcdui.Form _ => DisplayableType.Form,
        javax.microedition.lcdui.TextBox _ => DisplayableType.TextBox,
        javax.microedition.lcdui.List _ => DisplayableType.List,
        javax.microedition.lcdui.Alert _ => DisplayableType.Alert,
        _ => throw new NotImplementedException(),
    };

    public DisplayableModelBase CreateFrom(Reference model, DisplayableType type)
    {
        DisplayableModelBase ret = type switch
        {
            DisplayableType.GameCanvas => new GameCanvasModel(model, imageToolkit),
            DisplayableType.Canvas => new CanvasModel(model, imageToolkit),
            DisplayableType.Alert => new AlertModel(model, imageToolkit),
            DisplayableType.TextBox => new TextBoxModel(model, imageToolkit),
            DisplayableType.List => new ListModel(model, imageToolkit),
            DisplayableType.Form => new FormModel(model, imageToolkit),
            _ => throw new NotImplementedException("Unsupported displayable type"),
        };

        ret.BindSize(Size);

        return ret;
    }

    /// <summary>
    /// Only Canvas and GameCanvas screens receive display, key and touch events; every other type
    /// gets false.
    /// </summary>
    public static bool NeedsDisplayEvents(DisplayableType type) => type is DisplayableType.GameCanvas or DisplayableType.Canvas;
    public static bool NeedsKeyEvents(DisplayableType type) => type is DisplayableType.GameCanvas or DisplayableType.Canvas;
    public static bool NeedsTouchEvents(DisplayableType type) => type is DisplayableType.GameCanvas or DisplayableType.Canvas;

    /// <summary>
    /// Unknown handles are ignored; a model that is found is disposed after it is removed.
    /// </summary>
    public void Release(DisplayableHandle handle)
    {
        if (Screens.Remove(handle, out var model))
        {
            model.Dispose();
        }
    }

    public void SetCurrent(DisplayableHandle handle) => Current = handle;
    public void SetNullCurrent() => Current = null;

    public DisplayableHandle? Current
    {
        get => current;
        set
        {
            // The outgoing model is read before current is overwritten, so the callback can still
            // send it a hide event.
            DisplayableModelBase? from = current != null ? Screens[current.Value] : null;
            current = value;
            DisplayableModelBase? to = value != null ? Screens[value.Value] : null;

            // The callback queues a hide for an outgoing canvas, a resize only when the new screen
            // last saw a different size, refreshes the new screen inside a JvmContext, then queues
            // a show and, for Canvas but not GameCanvas, a repaint. Example: with Size at 240x320,
            // switching from a Form to a Canvas last seen at 320x240 queues ScreenResize(240,
            // 320), ScreenStateChange(true) and Repaint, and no hide event.
            drawable.SetCurrent(to, jvm =>
            {
                if (from != null && NeedsDisplayEvents(from.Type))
                {
                    Router.CallbackQueue.Schedule(new ScreenStateChange(from.JavaModel, false));
                }

                if (to is not null)
                {
                    if (to.LastFullscreenSize != Size.Value)
                    {
                        to.LastFullscreenSize = Size.Value;
                        Router.CallbackQueue.Schedule(new ScreenResize(to.JavaModel, Size.Value.X, Size.Value.Y));
                    }

                    using (new JvmContext(jvm))
                    {
                        to.TryRefresh();
                    }

                    if (NeedsDisplayEvents(to.Type))
                    {
                        Router.CallbackQueue.Schedule(new ScreenStateChange(to.JavaModel, true));
                    }

                    if (to.Type == DisplayableType.Canvas)
                    {
                        Router.CallbackQueue.Schedule(new Repaint(to.JavaModel));
                    }
                }
            });
        }
    }

    public DisplayableModelBase? CurrentModel => current is null ? null : Screens[current.Value];

    public DisplayableType? CurrentType => current is null ? null : Screens[current.Value].Type;

    public Reference CurrentObject => current is null ? Reference.Null : Screens[current.Value].JavaModel;

    /// <summary>
    /// Sets the shown screen without queuing any show, hide, resize or repaint callback and only
    /// refreshes the target; snapshot restore uses this.
    /// </summary>
    public void RestoreCurrent(DisplayableHandle? cur)
    {
        current = cur;
        var to = current is null ? null : Screens[current.Value];

        drawable.SetCurrent(to, jvm =>
        {
            using var _ = new JvmContext(jvm);
            to?.TryRefresh();
        });
    }

    public int GetWidth(DisplayableHandle handle) => Screens[handle].Width;
    public int GetHeight(DisplayableHandle handle) => Screens[handle].Height;
    public DisplayableType GetType(DisplayableHandle handle) => Screens[handle].Type;

    public void SetFullscreen(DisplayableHandle handle, bool state) => Screens[handle].Fullscreen = state;
    /// <summary>
    /// The title is always stored on the model, but it reaches the drawable only when this handle
    /// is the current one.
    /// </summary>
    public void SetTitle(DisplayableHandle handle, string title)
    {
        Screens[handle].Title = title;
        if (current == handle)
            drawable.ScreenTitleUpdated(title);
    }

    /// <summary>
    /// Converts the Java command references once and shares the same converted objects between the
    /// model and, for the current screen, the drawable.
    /// </summary>
    public void CommandsUpdated(DisplayableHandle handle, List<Reference> commands, Reference selectCommand)
    {
        var mlCommands = MLCommand.Convert(commands);
        var mlSelectCommand = MLCommand.Convert(selectCommand);

        Screens[handle].Commands = mlCommands;
        Screens[handle].ImplicitSelectCommand = mlSelectCommand;

        if (current == handle)
        {
            drawable.SetCommands(mlCommands, mlSelectCommand);
        }
    }

    public void TickerUpdated() => throw new NotImplementedException("Tickers are not supported yet");

    public void ContentUpdated(DisplayableHandle handle)
    {
        if (current == handle)
        {
            Screens[handle].TryRefresh();
        }
    }

    public void Flush(DisplayableHandle handle) => Screens[handle].TryFlush();
    public void Flush(DisplayableHandle handle, int x, int y, int width, int height) => Screens[handle].TryFlush(x, y, width, height);

    /// <summary>
    /// Form, List and TextBox models return null here, so asking them for graphics throws a
    /// JavaRuntimeError naming the model class.
    /// </summary>
    public GraphicsHandle GetGraphics(DisplayableHandle handle) => Screens[handle].TryGetGraphics() ?? throw new JavaRuntimeError($"Faulty attempt to get graphics for {Screens[handle].GetType().Name}");

    public void ItemUpdated(DisplayableHandle displayable, Reference item)
    {
        if (current is { } d)
        {
            Screens[d].TryRefresh();
        }
    }

    public void FocusItem(DisplayableHandle displayable, Reference item)
    {
        throw new NotImplementedException();
    }
}
