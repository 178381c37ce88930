namespace MahoLator.Game.Models;

/// <summary>
/// A replay was recorded in a run mode this run can't reproduce.
/// </summary>
public class UncompatibleRunModeException() : Exception("The replay was recorded on the real-time clock and can't be reproduced.");
