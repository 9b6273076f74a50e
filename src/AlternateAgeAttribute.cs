/*
 * Generic base that keeps a present and an alternate value of type T and applies whichever matches
 * the age. Initialisation runs once through MaybeAttributeInitialize, calling the
 * AttributeInitialize and CacheInitialAttribute hooks. The value is applied on enable, one frame
 * after Start, on validate in the editor, and whenever the age broadcast reaches MakeAgeChanges.
 * Subclasses override ApplyAgeAttribute to push the value onto a component; the base version
 * reports failure.
 */
using UnityEngine;
using System.Collections;
using AdvancedInspector;

public class AlternateAgeAttribute<T> : AgeChangingBehaviour
{
    public T valuePresent;
    public T valueAlternate;
    [ReadOnly]
    public T value;
    
    [InspectAttribute]
    [ReadOnly]
    protected T cachedValue;
    
    protected bool initialized = false;

    protected virtual void Awake()
    {
        if (!AttributeAwake())
        {
            ZENDATRALog.Error(name + ": " + GetType().ToString() + " hasn't been initialised properly. Check if you filled in all the fields!");
        }
    }
    
    protected virtual bool AttributeAwake()
    {
        return MaybeAttributeInitialize();
    }

    protected virtual bool MaybeAttributeInitialize()
    {
        // initialized is only set on success, so a failed initialisation is tried again on the
        // next call.
        if (initialized)
        {
            return true;
        }
        else
        {
            initialized = TryAttributeInitialize();
            return initialized;
        }
    }

    protected virtual void TryToCopyCachedAttributeToComponent()
    {
        // Null means nothing cached for reference types; a value type never equals null, so it is
        // always copied.
        if(cachedValue == null)
            return;
        ZENDATRALog.Log("Trying to copy cached values for " + name);
        valuePresent = cachedValue;
        valueAlternate = cachedValue;
    }
    
    protected virtual bool TryAttributeInitialize()
    {
        if (!AttributeInitialize())
        {
            ZENDATRALog.Error(GetType().ToString() +" can't be initialized properly");
            return false;
        }
        if (!CacheInitialAttribute())
        {
            ZENDATRALog.Error(GetType().ToString() +" can't cache the initial attribute value of " + name);
            return false;
        }

        return true;
    }

    protected virtual bool CacheInitialAttribute()
    {
        return true;
    }

    protected virtual bool AttributeInitialize()
    {
        return true;
    }

    protected virtual IEnumerator Start()
    {
        // Applies again one frame later, after the Start methods of objects loaded with the scene
        // have run.
        yield return null;
        SetAgeAppropriateAttribute();
    }

    protected virtual void OnEnable()
    {
        SetAgeAppropriateAttribute();
    }
    
    protected override bool MakeAgeChanges(Ages age)
    {
        SetAgeAppropriateAttribute(age);

        return true;
    }
    
    public virtual T SetAgeAppropriateAttribute(Ages age)
    {      
        // Any non-Present age selects valueAlternate.
        if (AgeManager.IsPresent(age))
        {
            value = valuePresent;
        }
        else
        {
            value = valueAlternate;
        }

        if (!ApplyAgeAttribute(value))
        {
            ZENDATRALog.Error(name + ": Impossible to set " + GetType().ToString() + " to " + value);
        }
        
        return value;
    }

    public virtual T SetAgeAppropriateAttribute()
    {
        if (ZENDATRAUtils.ExistsInScene<AgeManager>())
        {
            return SetAgeAppropriateAttribute(AgeManager.Age);    
        }

        // Without an age manager nothing is applied and default(T) is returned.
        return default(T);
    }

    public virtual bool ApplyAgeAttribute(T attributeValue)
    {
        return false;
    }
    
    protected virtual void OnValidate()
    {
        // Prefab assets are skipped, so only scene instances are changed while editing.
        if (!gameObject.IsPrefab())
        {        
            MaybeAttributeInitialize();
            SetAgeAppropriateAttribute();
        }
    }
    
    [InspectAttribute(100)]
    protected void CopyCachedValueToBothAges()
    {
        TryToCopyCachedAttributeToComponent();
    }

    [InspectAttribute(100)]
    protected virtual void MakeAllLayersVisible()
    {
        AgeManager.Instance.MakeAllLayersVisible();
    }
    
    [Spacing(Before = 1)]
    [InspectAttribute(101)]
    protected virtual void QuickSwitchToPresent()
    {
        AgeManager.Age = Ages.Present;
    }
    
    [InspectAttribute(101)]
    protected virtual void QuickSwitchToBourbon()
    {
        AgeManager.Age = Ages.Bourbon;
    }
    
    [InspectAttribute(101)]
    protected virtual void QuickSwitchToEgypt()
    {
        AgeManager.Age = Ages.Egypt;
    }
    
    [InspectAttribute(101)]
    protected virtual void QuickSwitchToPompeii()
    {
        AgeManager.Age = Ages.Pompeii;
    }
}
