/*
 * Holds a key's two display names, a full name and a short name, stored in JSON under the
 * one-letter keys "f" and "s". Two descriptions are equal when both strings match ordinally, and
 * the hash combines the same two strings so that equal instances hash alike.
 */
using System;
using Newtonsoft.Json;
using osu.Framework.Graphics.Sprites;

namespace MahoLator.Game.Input
{
    public sealed class KeyDescription : IEquatable<KeyDescription>
    {
        /// <summary>
        /// Stored JSON uses "f" and "s", so renaming these fields keeps existing data readable, but
        /// changing the attribute strings does not.
        /// </summary>
        [JsonProperty("f")]
        public string FullName = null!;

        [JsonProperty("s")]
        public string ShortName = null!;

        public KeyDescription()
        {
        }

        public KeyDescription(string fullName, string shortName)
        {
            FullName = fullName;
            ShortName = shortName;
        }

        public KeyDescription(string fullName, IconUsage shortName)
        {
            FullName = fullName;
            // The icon's glyph is kept as text, so a description built from an icon equals one
            // built from the same one-character string.
            ShortName = shortName.Icon.ToString();
        }

        public bool Equals(KeyDescription? other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return FullName == other.FullName && ShortName == other.ShortName;
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as KeyDescription);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(FullName, ShortName);
        }

        public static bool operator ==(KeyDescription? left, KeyDescription? right)
        {
            // This calls the static object.Equals, which handles nulls before calling
            // Equals(object), so two nulls compare equal and a null never equals an instance.
            return Equals(left, right);
        }

        public static bool operator !=(KeyDescription? left, KeyDescription? right)
        {
            return !Equals(left, right);
        }
    }
}
