namespace WhatRemains.models;

/// <summary>
/// Shared game state; every field is static, so it is read and written from anywhere in the
/// program.
/// </summary>
public static class GameState
{
    public static int storyPhase = 0;
    public static float hintTimer = 0f;
    public static int hintLevel = 0;
    public static bool currentHintShown = false;
    /// <summary>
    /// Overwritten whole by interactions, for example when ZAVAZI is collected.
    /// </summary>
    public static string activeDialogText = ""; // Globální proměnná pro text ve spodní lište
}
