/*
 * Holds the emulation settings of one MIDlet jar, identified by its SHA-1 string, as a value type
 * that compares field by field and round-trips through JSON. ToString gives the JSON text and
 * FromJson reads it back from UTF-8 bytes, so stored settings can be reloaded and compared with
 * current ones.
 */
using Newtonsoft.Json;
using System;
using System.Text;
using MahoTrans.Runtime.Config;

namespace MahoLator.Game.Models
{
    public struct CompactMIDletInfo : IEquatable<CompactMIDletInfo>
    {
        public string JarSHA1;
        public int Width;
        public int Height;
        public int FontLarge;
        public int FontMedium;
        public int FontSmall;
        public int SoftHeight;
        public AllocatorBehaviourOnOverflow OnOverflow;
        public int TicksPerCycle;
        public long StartingTick;
        public LcduiFont Font;
        public GraphicsFlow GraphicsFlow;
        public MissingThingsHandling OnMissing;
        public CompilationMode CompilationMode;
        public bool RealTimeClock;

        /// <summary>
        /// Starts every setting at zero or its enum default, except the font, which is NokiaSans,
        /// and compilation, which is Disabled; callers set the rest afterwards.
        /// </summary>
        public CompactMIDletInfo(string hash)
        {
            JarSHA1 = hash;
            Width = 0;
            Height = 0;
            FontLarge = 0;
            FontMedium = 0;
            FontSmall = 0;
            SoftHeight = 0;
            OnOverflow = default;
            TicksPerCycle = 0;
            StartingTick = 0;
            Font = LcduiFont.NokiaSans;
            GraphicsFlow = default;
            OnMissing = default;
            CompilationMode = CompilationMode.Disabled;
            RealTimeClock = false;
        }

        /// <summary>
        /// Two infos are equal only when the hash and every setting match, so changing any single
        /// setting makes a stored copy differ.
        /// </summary>
        public bool Equals(CompactMIDletInfo other) => JarSHA1 == other.JarSHA1 &&
                                                       Width == other.Width &&
                                                       Height == other.Height &&
                                                       OnOverflow == other.OnOverflow &&
                                                       TicksPerCycle == other.TicksPerCycle &&
                                                       StartingTick == other.StartingTick &&
                                                       Font == other.Font &&
                                                       GraphicsFlow == other.GraphicsFlow &&
                                                       OnMissing == other.OnMissing &&
                                                       CompilationMode == other.CompilationMode &&
                                                       FontLarge == other.FontLarge &&
                                                       FontMedium == other.FontMedium &&
                                                       FontSmall == other.FontSmall &&
                                                       SoftHeight == other.SoftHeight &&
                                                       RealTimeClock == other.RealTimeClock;

        public override bool Equals(object? obj) => obj is CompactMIDletInfo other && Equals(other);

        /// <summary>
        /// Hashes the jar hash alone, which stays consistent with Equals because equal infos share
        /// it; JarSHA1 must be non-null here.
        /// </summary>
        public override int GetHashCode() => JarSHA1.GetHashCode();

        /// <summary>
        /// With nullable parameters this resolves to the static object.Equals: two nulls are equal,
        /// one null is not, otherwise the field-by-field Equals decides.
        /// </summary>
        public static bool operator ==(in CompactMIDletInfo? left, in CompactMIDletInfo? right) => Equals(left, right);
        public static bool operator !=(in CompactMIDletInfo? left, in CompactMIDletInfo? right) => !Equals(left, right);

        public override string ToString() => JsonConvert.SerializeObject(this);
        /// <summary>
        /// Decodes the bytes as UTF-8, then maps JSON properties onto the public fields by name.
        /// </summary>
        public static CompactMIDletInfo FromJson(byte[] data) => JsonConvert.DeserializeObject<CompactMIDletInfo>(Encoding.UTF8.GetString(data)); 
    }
}
