/*
 * Exception carrying the old and new hash strings that failed to match.
 */
using System;

namespace MahoLator.Game.Models;

public class HashMismatchException(string oldHash, string newHash) : Exception
{
    public readonly string OldHash = oldHash;
    public readonly string NewHash = newHash;
}
