/// <summary>
/// How AgeManager.NextAge picks the next era: toggle between Present and the scene's alternate, or
/// walk the Egypt, Pompeii, Bourbon, Present cycle forwards or backwards.
/// </summary>
public enum AgeSwitchMode
{
    Toggle,
    Chronological,
    ReverseChronological
}
