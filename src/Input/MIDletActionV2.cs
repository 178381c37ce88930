/*
 * Wraps an integer phone key code in a value type. It adds equality, ordering and implicit
 * conversions to and from int, so an action can be used as a dictionary key, sorted, or passed
 * wherever an int is expected. Negative codes name Nokia special keys, and the keypad keys use the
 * character codes of their symbols.
 */
using System;

namespace MahoLator.Game.Input
{
    public readonly struct MIDletActionV2 : IEquatable<MIDletActionV2>, IComparable<MIDletActionV2>
    {
        /// <summary>
        /// This is the only state, so default(MIDletActionV2) has code 0, which matches none of the
        /// named keys below.
        /// </summary>
        public readonly int KeyCode;

        // Nokia key codes; digits, star and pound use their character codes.
        public static readonly MIDletActionV2 NokiaUp = new(-1);
        public static readonly MIDletActionV2 NokiaDown = new(-2);
        public static readonly MIDletActionV2 NokiaLeft = new(-3);
        public static readonly MIDletActionV2 NokiaRight = new(-4);
        public static readonly MIDletActionV2 NokiaFire = new(-5);
        public static readonly MIDletActionV2 NokiaSoft1 = new(-6);
        public static readonly MIDletActionV2 NokiaSoft2 = new(-7);
        public static readonly MIDletActionV2 NokiaClear = new(-8);
        public static readonly MIDletActionV2 NokiaAccept = new(-10);
        public static readonly MIDletActionV2 NokiaSoft3 = new(-12);
        /// <summary>
        /// '1' converts to char code 49. The keypad keys therefore sort above every Nokia code, and
        /// Pound (35) and Star (42) sort below Zero (48).
        /// </summary>
        public static readonly MIDletActionV2 One = new('1');
        public static readonly MIDletActionV2 Two = new('2');
        public static readonly MIDletActionV2 Three = new('3');
        public static readonly MIDletActionV2 Four = new('4');
        public static readonly MIDletActionV2 Five = new('5');
        public static readonly MIDletActionV2 Six = new('6');
        public static readonly MIDletActionV2 Seven = new('7');
        public static readonly MIDletActionV2 Eight = new('8');
        public static readonly MIDletActionV2 Nine = new('9');
        public static readonly MIDletActionV2 Zero = new('0');
        public static readonly MIDletActionV2 Star = new('*');
        public static readonly MIDletActionV2 Pound = new('#');

        public MIDletActionV2(int keyCode)
        {
            KeyCode = keyCode;
        }

        public bool Equals(MIDletActionV2 other)
        {
            return KeyCode == other.KeyCode;
        }

        public override bool Equals(object? obj)
        {
            return obj is MIDletActionV2 a && Equals(a);
        }

        public override int GetHashCode()
        {
            // The code itself is the hash, so equal actions always hash alike.
            return KeyCode;
        }

        public static bool operator ==(MIDletActionV2 left, MIDletActionV2 right) => left.Equals(right);
        public static bool operator !=(MIDletActionV2 left, MIDletActionV2 right) => !left.Equals(right);

        /// <summary>
        /// Ordering compares raw codes, for example NokiaSoft3 (-12) &lt; NokiaUp (-1) &lt; Pound
        /// (35).
        /// </summary>
        public int CompareTo(MIDletActionV2 other) => KeyCode.CompareTo(other.KeyCode);
        public static bool operator <(MIDletActionV2 left, MIDletActionV2 right) => left.CompareTo(right) < 0;
        public static bool operator >(MIDletActionV2 left, MIDletActionV2 right) => left.CompareTo(right) > 0;
        public static bool operator <=(MIDletActionV2 left, MIDletActionV2 right) => left.CompareTo(right) <= 0;
        public static bool operator >=(MIDletActionV2 left, MIDletActionV2 right) => left.CompareTo(right) >= 0;

        public static implicit operator int(MIDletActionV2 a) => a.KeyCode;
        /// <summary>
        /// Any int converts to an action without a range check, so 999 becomes an action whose code
        /// matches none of the named keys.
        /// </summary>
        public static implicit operator MIDletActionV2(int a) => new MIDletActionV2(a);
    }
}
