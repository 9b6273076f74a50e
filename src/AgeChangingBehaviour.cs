/*
 * Base component for objects that react to age changes: NotifyAgeChanged forwards to
 * MaybeAgeChange, which skips a repeated age unless forced, and SetAge calls the overridable
 * MakeAgeChanges hook, recording the previous and new age only when the hook returns true.
 */
using UnityEngine;

public class AgeChangingBehaviour : MonoBehaviour
{
    protected Ages lastAge;
    protected Ages currentAge;

    public virtual AgeChangeResponses NotifyAgeChanged(Ages age, bool forceChange)
    {
        return MaybeAgeChange(age, forceChange);
    }

    public virtual AgeChangeResponses MaybeAgeChange(Ages age, bool forceChange)
    {
        if (forceChange || age != lastAge)
        {
            if (SetAge(age))
            {
                return AgeChangeResponses.AgeChangeSuccess;
            }
            else
            {
                return AgeChangeResponses.AgeChangeError;
            }
        }

        return AgeChangeResponses.SameAgeNoChanges;
    }

    protected virtual bool SetAge(Ages age)
    {      
        if (MakeAgeChanges(age))
        {
            lastAge = currentAge;
            currentAge = age;
            return true;
        }

        // On failure lastAge and currentAge stay unchanged and the caller gets AgeChangeError.
        ZENDATRALog.Error(GetType().ToString() + " : Couldn't switch age from " + lastAge.ToString() + " to " + age.ToString());
        return false;
    }

    protected virtual bool MakeAgeChanges(Ages age)
    {
        return true;
    }
}
