/*
 * MIDlet info subtype that adds no members of its own to MIDletInfo.
 */
namespace MahoLator.Game.Models;

public class DatabasedMIDletInfo : MIDletInfo
{
}
