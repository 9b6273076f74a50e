/*
 * Drives the main character and the Corgi Engine abilities in the demo scene, where the player
 * spawns at x = 2. Tests set InputManager.PrimaryMovement or call abilities directly, advance
 * frames at 60 per second, then check position, facing, permission flags and animator parameters.
 * Player, Walk and Input read the singleton and its components again on every access. Build
 * assembles extra characters the way a loaded scene holds them. Other tests cover sitting,
 * vehicles, running speed, control locks set by actions and the hand-off at player start.
 */
using MoreMountains.CorgiEngine;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using Xunit;
using CT = MoreMountains.CorgiEngine.Character.CharacterTypes;

public class PlayerTests
{
    static MainCharacter Player { get { return MainCharacter.Instance; } }
    static CharacterHorizontalMovementForcedTowardsX Walk { get { return Player.GetComponent<CharacterHorizontalMovementForcedTowardsX>(); } }
    static InputManager Input { get { return Player.GetComponent<InputManager>(); } }

    // Built as a scene file holds it: inactive, components, an Animator child, then activated.
    static GameObject Build<T>(string name, CT type) where T : CharacterAbility
    {
        var go = new GameObject(name);
        // Components added to an inactive object get Awake and OnEnable only at SetActive(true),
        // so each ability starts up with the Character, controller and Animator child already
        // present.
        go.SetActive(false);
        go.AddComponent<Character>().CharacterType = type;
        if (type == CT.Player) go.AddComponent<InputManager>();
        go.AddComponent<CorgiController>();
        go.AddComponent<T>();
        DemoScene.Child(go, "Model").AddComponent<Animator>();
        go.SetActive(true);
        return go;
    }

    [Fact]
    public void ForcedWalkStopsOnTargetAndRaisesReachedOnce()
    {
        DemoScene.Start();
        int reached = 0;
        Walk.OnReachedX += w => reached++;
        Walk.ForceMoveTowardsX(-3f);
        DemoScene.Step(5);
        float x = Player.transform.position.x;
        // A new target given mid-walk returns true without moving the player in that call; the 120
        // frames then reach x = 5, and OnReachedX fires once, for the final target only.
        Assert.True(Walk.ForceMoveTowardsX(5f));
        Assert.Equal(x, Player.transform.position.x);
        DemoScene.Step(120);
        Assert.Equal(5f, Player.transform.position.x);
        Assert.Equal(1, reached);
        Assert.False(Walk.IsForcedlyMoving);
    }

    [Fact]
    public void ForcedWalkIsCancelledByAFirmInputOnly()
    {
        DemoScene.Start();
        int cancelled = 0;
        Walk.OnCancel += w => cancelled++;
        Walk.ForceMoveTowardsX(-3f);
        // An input of 0.3 keeps the forced walk running; 0.8 cancels it, raises OnCancel once and
        // gives control back, so the player moves right.
        Input.PrimaryMovement = new Vector2(0.3f, 0f);
        DemoScene.Step(10);
        Assert.True(Walk.IsForcedlyMoving);
        float x = Player.transform.position.x;
        Input.PrimaryMovement = new Vector2(0.8f, 0f);
        DemoScene.Step(10);
        Assert.Equal(1, cancelled);
        Assert.True(!Walk.IsForcedlyMoving && Player.transform.position.x > x);
    }

    [Fact]
    public void ForcedWalkPastTheOverrideTargetSnapsBackOntoIt()
    {
        DemoScene.Start();
        int reached = 0;
        Walk.OnReachedX += w => reached++;
        Walk.goalReachedThreshold = 0.01f;
        Walk.overrideTarget = new GameObject("Mark").transform;
        Walk.overrideTarget.position = new Vector3(2.95f, 0f, 0f);
        Assert.True(Walk.ForceMoveTowardsTargetX(9f));
        // Worked case at the walk speed of 3: three 0.1 s steps move from x = 2 to 2.9, short of
        // the mark at 2.95. Two more overshoot to 3.5, and the player is snapped back to exactly
        // 2.95. overrideTarget replaces the 9 that was passed in.
        EngineHost.Step(0.1f, 3);
        Assert.True(Player.transform.position.x < 2.95f);
        EngineHost.Step(0.1f, 2);
        Assert.Equal(2.95f, Player.transform.position.x);
        Assert.Equal(1, reached);
    }

    [Fact]
    public void AICharacterIsDrivenToTheTargetByItsUpdate()
    {
        DemoScene.Start();
        // The new object starts at the origin, so at speed 2 the 3 units to x = -3 take 1.5 s (90
        // frames), within the 120 stepped, and it ends facing left.
        var ai = Build<CharacterHorizontalMovementForcedTowardsX>("Walker", CT.AI);
        var walk = ai.GetComponent<CharacterHorizontalMovementForcedTowardsX>();
        walk.goalReachedThreshold = 0.1f;
        walk.MovementSpeed = 2f;
        int reached = 0;
        walk.OnReachedX += w => reached++;
        DemoScene.Step(1);
        Assert.True(walk.ForceMoveTowardsX(-3f));
        DemoScene.Step(120);
        Assert.Equal(-3f, ai.transform.position.x, 1);
        Assert.Equal(1, reached);
        Assert.False(ai.GetComponent<Character>().IsFacingRight);
    }

    [Fact]
    public void AnimSpeedScaledMovementScalesTheAnimatorSpeed()
    {
        DemoScene.Start();
        var go = Build<CharacterHorizontalMovementAnimSpeedScaled>("Scaled", CT.Player);
        go.GetComponent<CharacterHorizontalMovementAnimSpeedScaled>().animSpeedMultiplier = 2f;
        DemoScene.Step(1);
        // Input magnitude 0.4 times animSpeedMultiplier 2 gives an animator Speed of 0.8; the sign
        // of the input is dropped.
        go.GetComponent<InputManager>().PrimaryMovement = new Vector2(-0.4f, 0f);
        DemoScene.Step(1);
        var animator = go.GetComponentInChildren<Animator>();
        Assert.Equal(0.8f, animator.GetFloat("Speed"), 4);
        Assert.True(animator.GetBool("Walking"));
    }

    [Fact]
    public void SittingBlocksMovementUntilAPushAfterTheTimerStandsUp()
    {
        DemoScene.Start();
        var bench = new GameObject("Bench").AddComponent<Interactable>();
        // Timeline: after 84 frames the player still sits at x = 2 with the bench locked, despite
        // pushing right. By frame 94 it has stood up but cannot move yet. By frame 186 it moves
        // again, the bench is interactive and x has grown.
        Player.BeginSitDown(true, bench);
        Input.PrimaryMovement = new Vector2(1f, 0f);
        DemoScene.Step(84);
        Assert.True(Player.isSitting && !bench.IsInteractive && Player.transform.position.x == 2f);
        DemoScene.Step(10);
        Assert.False(Player.isSitting || Player.CanMove);
        DemoScene.Step(92);
        Assert.True(Player.CanMove && bench.IsInteractive && Player.transform.position.x > 2f);
    }

    [Fact]
    public void EnterAndLeaveVehicle()
    {
        DemoScene.Start();
        var car = new GameObject("Car").AddComponent<ZENDATRAVehicle>();
        car.transform.position = new Vector3(10f, 1f, 0f);
        car.driverTransform = DemoScene.Child(car.gameObject, "Seat").transform;
        car.driverTransform.localPosition = new Vector3(0.5f, 0.2f, 0f);
        car.driverFacing = MoreMountains.CorgiEngine.Character.FacingDirections.Left;
        var animator = Player.GetComponentInChildren<Animator>();
        // The player is parented to the seat, so its world position is the car (10, 1) plus the
        // seat offset (0.5, 0.2) = (10.5, 1.2); it faces driverFacing, and every control flag is
        // cleared.
        Player.EnterVehicle(car, car.gameObject.AddComponent<Interactable>());
        Assert.Equal(car.driverTransform, Player.transform.parent);
        Assert.Equal(new Vector3(10.5f, 1.2f, 0f), Player.transform.position);
        Assert.False(Player.GetComponent<Character>().IsFacingRight);
        Assert.False(Player.CanMove || Player.CanCancelActions || Player.CanInteract || Walk.AbilityPermitted);
        Assert.True(animator.GetBool("Driving"));
        // Leaving unparents the player and restores the flags and a unit local scale. The model
        // keeps its negative x scale from facing left until right input flips it.
        Player.LeaveVehicle(car);
        Assert.Null(Player.transform.parent);
        Assert.True(Player.CanMove && Player.CanCancelActions && Player.CanInteract && Walk.AbilityPermitted);
        Assert.False(animator.GetBool("Driving"));
        Assert.Equal(Vector3.one, Player.transform.localScale);
        Assert.True(animator.transform.lossyScale.x < 0f);
        Input.PrimaryMovement = new Vector2(1f, 0f);
        DemoScene.Step(5);
        Assert.True(Player.GetComponent<Character>().IsFacingRight && animator.transform.lossyScale.x > 0f);
    }

    [Fact]
    public void RunningSwitchesSpeedInfoAndLuaVariable()
    {
        DemoScene.Start();
        // Running switches the walk speed between 6 and 3 and writes the state into the Dialogue
        // System Lua variable MainCharRunning.
        Player.Running = true;
        Assert.Equal(6f, Walk.MovementSpeed);
        Assert.True(DialogueLua.GetVariable("MainCharRunning").AsBool);
        Player.Running = false;
        Assert.Equal(3f, Walk.MovementSpeed);
        Assert.False(DialogueLua.GetVariable("MainCharRunning").AsBool);
    }

    [Fact]
    public void CanMoveReachesTheCorgiCharacter()
    {
        DemoScene.Start();
        Player.CanMove = false;
        Input.PrimaryMovement = new Vector2(-1f, 0f);
        // With CanMove false the Corgi ability is unpermitted and x stays 2. Once it is
        // re-enabled, 30 frames at speed 3 cover 0.5 s × 3 = 1.5, ending at x = 0.5.
        DemoScene.Step(30);
        Assert.False(Walk.AbilityPermitted);
        Assert.Equal(2f, Player.transform.position.x);
        Player.CanMove = true;
        DemoScene.Step(30);
        Assert.Equal(0.5f, Player.transform.position.x, 3);
    }

    [Fact]
    public void StartRunsPlayerStartActionsAndTellsCameraAndSceneManagers()
    {
        // The scene is built by hand so an action triggered OnPlayerStart exists before the player
        // starts; isChangingScene is set so the test can see player start clear it.
        EngineHost.Reset();
        DemoScene.RegisterGlobals();
        EngineHost.RegisterScene("StreetNoControl", () =>
        {
            DemoScene.Build();
            new GameObject("Lock").AddComponent<ActionForceRemovePlayerControl>().triggerType = TriggerTypes.OnPlayerStart;
        });
        EngineHost.LoadScene("StreetNoControl");
        ZENDATRAGameManager.Instance.isChangingScene = true;
        DemoScene.Step(5);
        var camera = Object.FindObjectOfType<Com.LuisPedroFonseca.ProCamera2D.ProCamera2D>();
        Assert.False(Player.CanMove);
        Assert.Equal(Player.transform, camera.CameraTargets[0].TargetTransform);
        Assert.False(ZENDATRAGameManager.Instance.isChangingScene);
    }

    [Fact]
    public void ForceRemovePlayerControlOnUse()
    {
        DemoScene.Start();
        // SendMessage calls the action's OnUse by name with the player transform, which removes
        // control at once.
        new GameObject("Guard").AddComponent<ActionForceRemovePlayerControl>().SendMessage("OnUse", Player.transform);
        Assert.False(Player.CanMove || Walk.AbilityPermitted);
    }

    [Fact]
    public void VehicleEasesTowardMaxSpeedAndFlipsWithTheDirection()
    {
        DemoScene.Start();
        // Holding full right input, one frame gives a speed of 8 × 20 / 60 ≈ 2.667, and 30 frames
        // reach about 8. Reversing for 30 frames turns the car left at about -8.
        var car = Build<CharacterVehicleMovement>("Vehicle", CT.Player);
        var drive = car.GetComponent<CharacterVehicleMovement>();
        drive.AbilityStartSfx = new AudioClip();
        drive.TouchTheGroundSfx = new AudioClip();
        drive.TouchTheGroundEffect = new GameObject("Dust").AddComponent<ParticleSystem>();
        var controller = car.GetComponent<CorgiController>();
        var animator = car.GetComponentInChildren<Animator>();
        DemoScene.Step(1);
        var input = car.GetComponent<InputManager>();
        input.PrimaryMovement = new Vector2(1f, 0f);
        DemoScene.Step(1);
        float first = controller.Speed.x;
        DemoScene.Step(29);
        Assert.Equal(8f * 20f / 60f, first, 3);
        Assert.InRange(controller.Speed.x, 7.99f, 8f);
        Assert.Equal(CharacterStates.MovementStates.Driving, car.GetComponent<Character>().MovementState.CurrentState);
        Assert.True(animator.GetBool("Driving") && animator.GetFloat("Speed") == 1f);
        Assert.Contains(drive.AbilityStartSfx, SoundManager.Instance.PlayedClips);
        input.PrimaryMovement = new Vector2(-1f, 0f);
        DemoScene.Step(30);
        Assert.False(car.GetComponent<Character>().IsFacingRight);
        Assert.InRange(controller.Speed.x, -8f, -7.99f);
        // Forcing JustGotGrounded for one frame adds a dust effect, making two ParticleSystems,
        // and plays TouchTheGroundSfx as the latest clip.
        controller.State.JustGotGrounded = true;
        DemoScene.Step(1);
        Assert.Equal(2, Object.FindObjectsOfType<ParticleSystem>().Length);
        Assert.Equal(drive.TouchTheGroundSfx, SoundManager.Instance.PlayedClips[SoundManager.Instance.PlayedClips.Count - 1]);
    }
}
