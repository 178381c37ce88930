/*
 * A menu entry pairing a label with an optional callback; equality, hashing and both operators all
 * compare the text and the action together.
 */
using System;

namespace MahoLator.Game.Models;

public struct MLMenuItem(string text, Action? action = null) : IEquatable<MLMenuItem>
{
    public string Text = text;
    public Action? Action = action;

    public bool Equals(MLMenuItem other)
    {
        // Delegates compare by target and method, and two null actions are equal.
        return Text == other.Text && Action == other.Action;
    }

    public override bool Equals(object? obj)
    {
        return obj is MLMenuItem other && Equals(other);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(Text, Action);
    }

    public static bool operator ==(MLMenuItem left, MLMenuItem right) => left.Equals(right);
    public static bool operator !=(MLMenuItem left, MLMenuItem right) => !left.Equals(right);
}
