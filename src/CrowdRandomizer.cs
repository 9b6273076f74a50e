/*
 * Gives each crowd member its own look and pace. On Awake it caches its components and the
 * renderer's base property block, and it can pick a random facing. One frame after Start it scales
 * the transform, rolls a speed and tints the mesh. RandomizeSpeed then re-rolls itself on a random
 * delay through Invoke, and Update eases the movement speed toward the target and derives the
 * animation speed from the speed ratio and the x scale factor. OnDestroy cancels the pending
 * re-roll.
 */
using System.Collections;
using DG.Tweening;
using MoreMountains.CorgiEngine;
using UnityEngine;

public class CrowdRandomizer : MonoBehaviour
{
    [Header("Facing")]
    public bool randomizeInitialFacingDirection;

    [Header("Speed")]
    public float speedMultiplierMin;
    public float speedMultiplierMax;
    public float speedChangeDelayMin;
    public float speedChangeDelayMax;
    public float speedSmoothing;

    [Header("Scale")]
    [Space(8)]
    public Vector3 scaleMultiplierMin;
    public Vector3 scaleMultiplierMax;

    [Space(8)]
    [Header("Color")]
    public string shaderColorPropertyName;
    [Range(0, 180)] public int colorRandomHueRange;
    public Color32 colorMin = Color.white;
    public Color32 colorMax = Color.white;

    protected Vector3 cachedLocalScale;
    protected float cachedBaseSpeed;
    protected MeshRenderer cachedMeshRenderer;
    protected MaterialPropertyBlock cachedBaseMaterialPropertyBlock;
    protected Character cachedCharacter;
    protected CorgiController cachedController;
    protected CharacterHorizontalMovementAnimSpeedScaled cachedHorMov;
    protected AIWalkRandomInitialDir cachedAIWalk;
    protected int cachedShaderPropertyID;
    protected float targetSpeed;
    protected Color cachedColor = Color.white;
    protected Color32 cachedColor32 = Color.white;
    protected MaterialPropertyBlock cachedMaterialPropertyBlock;

    protected float __h, __s, __v; // HSV
    protected Vector3 lastLocalScaleMultiplier = Vector3.one;

    protected virtual void Awake()
    {
        cachedLocalScale = transform.localScale;
        cachedHorMov = GetComponentInChildren<CharacterHorizontalMovementAnimSpeedScaled>();
        // The speed read at Awake is the base for every random multiplier. Because targetSpeed
        // starts equal to it, Update leaves the speed unchanged until the first roll.
        targetSpeed = cachedBaseSpeed = cachedHorMov.MovementSpeed;
        cachedMeshRenderer = GetComponentInChildren<MeshRenderer>();

        cachedBaseMaterialPropertyBlock = new MaterialPropertyBlock();
        cachedMeshRenderer.GetPropertyBlock(cachedBaseMaterialPropertyBlock);

        cachedMaterialPropertyBlock = new MaterialPropertyBlock();

        // The ID is computed once, so changing shaderColorPropertyName after Awake has no effect.
        cachedShaderPropertyID = Shader.PropertyToID(shaderColorPropertyName);

        cachedController = GetComponentInChildren<CorgiController>();
        cachedCharacter = GetComponentInChildren<Character>();

        cachedAIWalk = GetComponentInChildren<AIWalkRandomInitialDir>();

        // Facing
        if (randomizeInitialFacingDirection)
        {
            RandomizeFacing();
        }
    }

    protected virtual IEnumerator Start()
    {
        // Randomizing one frame after Start means every Awake and the first-frame Start calls have
        // already run.
        yield return null;
        RandomizeCrowd();
    }

    public virtual void RandomizeCrowd()
    {
        RandomizeScale();
        RandomizeSpeed();
        RandomizeColor();
    }

    public virtual void RandomizeFacing()
    {
        // Skipped when no Character was found among the children.
        if (cachedCharacter)
        {
            cachedCharacter.Face(Random.value < 0.5f ? Character.FacingDirections.Left : Character.FacingDirections.Right);
        }
    }

    public virtual void RandomizeScale()
    {
        lastLocalScaleMultiplier = new Vector3(Random.Range(scaleMultiplierMin.x, scaleMultiplierMax.x), Random.Range(scaleMultiplierMin.y, scaleMultiplierMax.y), Random.Range(scaleMultiplierMin.z, scaleMultiplierMax.z));
        // This multiplies the current scale rather than the cached one, so repeated calls
        // compound: two rolls of 1.2 give 1.44. lastLocalScaleMultiplier keeps only the latest
        // factor.
        transform.localScale = Vector3.Scale(transform.localScale, lastLocalScaleMultiplier);
    }

    public virtual void RandomizeSpeed()
    {
        // Sets both the live speed and the target, so the change is immediate rather than eased.
        // For example, base 4 with multiplier 1.5 gives 6 at once.
        targetSpeed = cachedHorMov.MovementSpeed = cachedBaseSpeed * Random.Range(speedMultiplierMin, speedMultiplierMax);
        // Reschedules itself by name after a random delay, so it keeps repeating until OnDestroy
        // cancels it.
        Invoke("RandomizeSpeed", Random.Range(speedChangeDelayMin, speedChangeDelayMax));
    }

    public virtual void RandomizeColor()
    {
        // One random factor drives all four channels, so every tint lies on the straight line
        // between colorMin and colorMax.
        cachedColor32 = Color32.Lerp(colorMin, colorMax, Random.value);
        // The block holds only this colour, and SetPropertyBlock replaces the renderer's
        // per-renderer overrides with it.
        cachedMaterialPropertyBlock.SetColor(cachedShaderPropertyID, cachedColor32);
        cachedMeshRenderer.SetPropertyBlock(cachedMaterialPropertyBlock);
    }

    public virtual void Update()
    {
        // Frame-rate-dependent easing: with speedSmoothing 5 at 60 fps, each frame closes about 8%
        // of the gap to the target.
        cachedHorMov.MovementSpeed = Mathf.Lerp(cachedHorMov.MovementSpeed, targetSpeed, Time.deltaTime * speedSmoothing);
        // Speed 6 over base 4 with an x multiplier of 1.5 gives 1.0, so larger members step more
        // slowly for the same speed.
        cachedHorMov.animSpeedMultiplier = cachedHorMov.MovementSpeed / cachedBaseSpeed / lastLocalScaleMultiplier.x;
    }

    private void OnDestroy()
    {
        // Stops the self-repeating RandomizeSpeed schedule.
        CancelInvoke("RandomizeSpeed");
    }
}
