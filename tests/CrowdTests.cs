/*
 * Xunit tests check crowd walkers in the demo scene. Walker assembles a CorgiEngine crowd
 * character with a CrowdRandomizer and a PoolableCrowdElement, and Simple builds a bare WalkerBase
 * subclass. Both build objects inactive and activate them last, so every component and field is
 * already set when activation runs. The tests then step frames and read positions, scales,
 * animator floats and material property blocks.
 */
using System.Linq;
using MoreMountains.CorgiEngine;
using UnityEngine;
using Xunit;

public class CrowdTests
{
    // A crowd walker as the game's prefab holds it, built inactive and activated like a scene object.
    static CrowdRandomizer Walker(float x, Transform parent = null)
    {
        var go = new GameObject("CrowdWalker");
        go.SetActive(false);
        go.transform.SetParent(parent, false);
        go.transform.position = new Vector3(x, 0f, 0f);
        go.AddComponent<Character>();
        go.AddComponent<CorgiController>();
        // Base speed 2 is multiplied by 0.5 to 1.5, which gives the 1 to 3 range asserted later.
        go.AddComponent<CharacterHorizontalMovementAnimSpeedScaled>().MovementSpeed = 2f;
        go.AddComponent<AIWalkRandomInitialDir>();
        // The Animator and MeshRenderer sit on named children, so the tests find them with
        // GetComponentInChildren.
        DemoScene.Child(go, "Model").AddComponent<Animator>();
        DemoScene.Child(go, "Mesh").AddComponent<MeshRenderer>();
        var r = go.AddComponent<CrowdRandomizer>();
        r.randomizeInitialFacingDirection = true;
        r.speedMultiplierMin = 0.5f;
        r.speedMultiplierMax = 1.5f;
        r.speedChangeDelayMin = 0.5f;
        r.speedChangeDelayMax = 1f;
        r.speedSmoothing = 2f;
        // Z multipliers of 1 keep depth scale fixed; the test reads X through Abs, which allows X
        // to be negative.
        r.scaleMultiplierMin = new Vector3(0.8f, 0.8f, 1f);
        r.scaleMultiplierMax = new Vector3(1.2f, 1.2f, 1f);
        r.shaderColorPropertyName = "_Color";
        // Colour bounds are bytes; 100/255 and 200/255 bound the red of the tint, and 50/255 caps
        // the green.
        r.colorMin = new Color32(100, 0, 0, 255);
        r.colorMax = new Color32(200, 50, 0, 255);
        go.AddComponent<PoolableCrowdElement>();
        go.SetActive(true);
        return r;
    }

    /// <summary>
    /// Builds a walker of type T with an Aspect child whose X scale shows its facing, a chosen
    /// initial direction and speed 1.
    /// </summary>
    static T Simple<T>(Transform parent, WalkerBase.FacingDirections facing) where T : WalkerBase
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        go.transform.SetParent(parent, false);
        var walker = go.AddComponent<T>();
        walker.aspect = DemoScene.Child(go, "Aspect");
        walker.initialFacingDirection = facing;
        walker.baseWalkingSpeed = 1f;
        go.SetActive(true);
        return walker;
    }

    [Fact]
    public void CrowdRandomizerVariesScaleSpeedAndTintWithinRanges()
    {
        DemoScene.Start();
        // Four walkers at x -1.5, -0.5, 0.5 and 1.5.
        var crowd = Enumerable.Range(0, 4).Select(i => Walker(i - 1.5f)).ToArray();
        DemoScene.Step(1);
        // Before the randomizing frame the speed holds at its base.
        Assert.Equal(2f, crowd[0].GetComponent<CharacterHorizontalMovementAnimSpeedScaled>().MovementSpeed, 4);
        DemoScene.Step(60);
        var id = Shader.PropertyToID("_Color");
        foreach (var r in crowd)
        {
            var move = r.GetComponent<CharacterHorizontalMovementAnimSpeedScaled>();
            var scale = r.transform.localScale;
            var block = new MaterialPropertyBlock();
            r.GetComponentInChildren<MeshRenderer>().GetPropertyBlock(block);
            var tint = block.GetColor(id);
            Assert.InRange(Mathf.Abs(scale.x), 0.8f, 1.2f);
            Assert.InRange(scale.y, 0.8f, 1.2f);
            Assert.InRange(move.MovementSpeed, 1f, 3f);
            // Animation speed is speed over base 2 over |scale.x|; for example, speed 3 at scale
            // 1.2 gives 3 / 2 / 1.2 = 1.25, and the Animator's Speed float must match.
            Assert.Equal(move.MovementSpeed / 2f / Mathf.Abs(scale.x), move.animSpeedMultiplier, 4);
            Assert.Equal(move.animSpeedMultiplier, r.GetComponentInChildren<Animator>().GetFloat("Speed"), 4);
            Assert.InRange(tint.r, 100 / 255f, 200 / 255f);
            Assert.InRange(tint.g, 0f, 50 / 255f);
        }
        // At least two distinct speeds show the walkers were not all given one value.
        Assert.True(crowd.Select(r => r.GetComponent<CharacterHorizontalMovementAnimSpeedScaled>().MovementSpeed).Distinct().Count() > 1);
    }

    [Fact]
    public void AIWalkRandomInitialDirKeepsWalkingItsWay()
    {
        DemoScene.Start();
        var crowd = Enumerable.Range(0, 4).Select(i => Walker(0f).GetComponent<Character>()).ToArray();
        DemoScene.Step(2);
        var start = crowd.Select(c => c.transform.position.x).ToArray();
        for (int f = 0; f < 3; f++)
        {
            DemoScene.Step(10);
            for (int i = 0; i < crowd.Length; i++)
            {
                float x = crowd[i].transform.position.x;
                // Every 10 frames, three times over, each character must have moved strictly the
                // way it faces.
                Assert.True(crowd[i].IsFacingRight ? x > start[i] : x < start[i]);
                start[i] = x;
            }
        }
    }

    [Fact]
    public void PoolableCrowdElementLeavingRightComesBackAtLeftEdge()
    {
        DemoScene.Start();
        // A fixed seed makes the random facings repeatable.
        Random.InitState(7);
        float playerX = Object.FindObjectOfType<MainCharacter>().transform.position.x;
        float halfView = Camera.main.orthographicSize * Camera.main.aspect;
        // Six walkers start 0.3 inside the right view edge, which is the orthographic half-width
        // measured from the player.
        var crowd = Enumerable.Range(0, 6).Select(i => Walker(playerX + halfView - 0.3f).transform).ToList();
        DemoScene.Step(2);
        // A walker already past its start after two frames is one heading right.
        var walker = crowd.First(t => t.position.x > playerX + halfView - 0.3f);
        float lastX = walker.position.x;
        // The loop ends on the first frame x drops, when the element wraps, or after 120 frames.
        for (int f = 0; f < 120 && walker.position.x >= lastX; f++)
        {
            lastX = walker.position.x;
            DemoScene.Step(1);
        }
        // Before wrapping, the walker went at most 0.1 beyond the right edge, and it must reappear
        // within 0.1 of the left edge.
        Assert.True(lastX <= playerX + halfView + 0.1f);
        Assert.InRange(walker.position.x, playerX - halfView, playerX - halfView + 0.1f);
    }

    [Fact]
    public void AgeManagerFreezesCrowdWalkerWhileAnotherWalks()
    {
        DemoScene.Start();
        var frozen = Simple<CrowdWalker>(AgeManager.Instance.presentRoot.transform, WalkerBase.FacingDirections.Right);
        var walking = Simple<CrowdWalker>(null, WalkerBase.FacingDirections.Left);
        // Present shows and the alternate root is hidden; the walker under the present root must
        // stay put.
        AgeManager.Instance.SetAgeRootsVisibility(true, false);
        DemoScene.Step(30);
        Assert.Equal(0f, frozen.transform.position.x, 4);
        // Facing left at speed 1, the free walker sits at -0.5 after 30 frames, which matches 1/60
        // s per frame, and its aspect X scale is -1.
        Assert.Equal(-0.5f, walking.transform.position.x, 3);
        Assert.Equal(-1f, walking.aspect.transform.localScale.x);
    }

    [Fact]
    public void CameraSnapMovesCrowdElementsWithTheCamera()
    {
        DemoScene.Start();
        var system = DemoScene.Add<CrowdSystem>(AgeManager.Instance.presentRoot, "CrowdSystem");
        var element = Walker(1f, system.transform).transform;
        DemoScene.Step(2);
        var camera = Camera.main.transform;
        float cameraX = camera.position.x, elementX = element.position.x;
        var player = Object.FindObjectOfType<MainCharacter>().transform;
        player.position += new Vector3(10f, 0f, 0f);
        // The camera snaps without a frame step, and the element under the CrowdSystem must shift
        // by the same 10 units.
        ZENDATRACameraManager.Instance.LockOnMainCharacter(player);
        Assert.Equal(cameraX + 10f, camera.position.x, 4);
        Assert.Equal(elementX + 10f, element.position.x, 4);
    }

    [Fact]
    public void PathWalkerMirrorsAspectWhenDirectionChanges()
    {
        DemoScene.Start();
        var walker = Simple<PathWalker>(null, WalkerBase.FacingDirections.Right);
        // Setting Left mirrors the aspect's X, setting Left again must not flip it back, and
        // Face(Right) restores a scale of one.
        walker.Direction = WalkerBase.FacingDirections.Left;
        Assert.Equal(new Vector3(-1f, 1f, 1f), walker.aspect.transform.localScale);
        walker.Direction = WalkerBase.FacingDirections.Left;
        Assert.Equal(WalkerBase.FacingDirections.Left, walker.Direction);
        Assert.Equal(new Vector3(-1f, 1f, 1f), walker.aspect.transform.localScale);
        walker.Face(WalkerBase.FacingDirections.Right);
        Assert.Equal(Vector3.one, walker.aspect.transform.localScale);
    }
}
