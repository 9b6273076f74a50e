public enum AgeChangeResponses
{
    AgeChangeSuccess,
    AgeChangeError,
    SameAgeNoChanges
}
