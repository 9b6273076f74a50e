/// <summary>
/// The eras a scene can show. AgeManager indexes its layer managers with (int)Ages.Present, so
/// Present must stay 0.
/// </summary>
public enum Ages
{
    Present = 0,
    Egypt,
    Pompeii,
    Bourbon
}
