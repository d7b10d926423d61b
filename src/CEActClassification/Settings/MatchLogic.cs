/*
 * Declares the two values, CONDITION and RESULT, that a MatchLogic setting can take.
 */
namespace CEActClassification.Settings;

public enum MatchLogic
{
    CONDITION,
    RESULT
}
