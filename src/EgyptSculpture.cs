/*
 * Shows one sprite from spriteList on the object's SpriteRenderer, chosen by a serialized index.
 * Setting SpriteIndex swaps the sprite, and NextSprite steps to the next entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class EgyptSculpture : MonoBehaviour
{
    public int initialSpriteIndex;
    public List<Sprite> spriteList;

    [HideInInspector]
    [SerializeField]
    protected int spriteIndex;

    [AdvancedInspector.Inspect(AdvancedInspector.InspectorLevel.Debug)]
    public virtual int SpriteIndex
    {
        get{ return spriteIndex; }
        set 
        { 
            if(value == spriteIndex)
                return;

            spriteIndex = value;
            SetAppropriateSprite();
        } 
    }

    protected SpriteRenderer cachedSpriteRenderer;

    protected virtual void Awake()
    {
        cachedSpriteRenderer = GetComponent<SpriteRenderer>();
        SpriteIndex = initialSpriteIndex;
        // The setter returns early when initialSpriteIndex equals the saved index, so this
        // explicit call makes sure the renderer gets its sprite.
        SetAppropriateSprite();
    }

    public virtual void SetAppropriateSprite()
    {
        Sprite newSprite = spriteList[spriteIndex];
        
        if(cachedSpriteRenderer.sprite != newSprite)
            cachedSpriteRenderer.sprite = newSprite;
    }

    public virtual void NextSprite()
    {
        // No wrap-around: the index must stay below spriteList.Count or the list lookup throws.
        SpriteIndex++;
    }
}
