/*
 * Selects the LCDUI font, stored as a byte with explicit values 0 and 1.
 */
using System.ComponentModel;

namespace MahoLator.Game.Models;

public enum LcduiFont : byte
{
    [Description("Nokia Sans (S60v5)")]
    NokiaSans = 0,

    [Description("System's default")]
    System = 1,
}
