using UnityEngine;

/// <summary>
/// The game's logging. A message is formatted with string.Format only when arguments are given,
/// so plain messages may hold braces.
/// </summary>
public static class ZENDATRALog
{
    public static void Log(string format, params object[] args)
    {
        Debug.Log(Format(format, args));
    }

    public static void Warning(string format, params object[] args)
    {
        Debug.LogWarning(Format(format, args));
    }

    public static void Error(string format, params object[] args)
    {
        Debug.LogError(Format(format, args));
    }

    private static string Format(string format, object[] args)
    {
        return (args == null || args.Length == 0) ? format : string.Format(format, args);
    }
}
