/*
 * Singleton panel that shows one sketch sprite, aspect-preserved, in an Image and records
 * visibility in isSketchShown. Both query methods read that flag rather than the GameObject's
 * active state, so activating the object elsewhere does not change what they report.
 */
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.UI;

public class UISketch : Singleton<UISketch>
{
    public Sprite sketchSprite;
    public Image sketchImage;

    [HideInInspector]
    public bool isSketchShown;

    public virtual void ShowSketch(Sprite sketchSprite)
    {
        this.sketchSprite = sketchSprite;
        sketchImage.sprite = sketchSprite;

        sketchImage.type = Image.Type.Simple;
        sketchImage.preserveAspect = true;
        gameObject.SetActive(true);
        isSketchShown = true;
    }

    public virtual void HideSketch()
    {
        sketchSprite = null;
        sketchImage.sprite = null;
        gameObject.SetActive(false);
        isSketchShown = false;
    }

    public virtual bool GetIsSketchVisible()
    {
        return isSketchShown;
    }

    public virtual bool GetIsSketchHiddenOrClosed()
    {
        return !isSketchShown;
    }
}
