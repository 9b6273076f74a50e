/*
 * Tests three utilities: a yield instruction that delays a coroutine by frames, seconds or both,
 * arrow drawing for gizmos and debug lines, and icon assignment on GameObjects. Each test first
 * starts or resets its host (DemoScene or EngineHost) and then checks what that host recorded.
 */
using System.Collections;
using UnityEngine;
using Xunit;

public class UtilityTests
{
    class Waiter : MonoBehaviour { }

    /// <summary>
    /// Records the frame on which the coroutine resumed in a one-element array, so the test can
    /// read it afterwards; -1 remains if it never resumed.
    /// </summary>
    static IEnumerator Wait(DelayFor delay, int[] resumedAt)
    {
        yield return delay;
        resumedAt[0] = Time.frameCount;
    }

    [Fact]
    public void DelayForResumesACoroutineAfterItsWaitMode()
    {
        DemoScene.Start();
        var host = new GameObject("Waiter").AddComponent<Waiter>();
        // Frames after the yield, at 60 frames a second: half a second is 30 frames.
        var cases = new (DelayFor delay, int frames)[]
        {
            (new DelayFor(3), 3),
            (new DelayFor(0.5f), 30),
            (new DelayFor(0), 0),
            (new DelayFor(3, 0.5f), 3),
            (new DelayFor(3, 0.5f, DelayFor.WaitModes.CumulativeFramesThenSeconds), 3 + 30),
            (new DelayFor(3, 0.5f, DelayFor.WaitModes.CumulativeSecondsThenFrames), 30 + 4),
            (new DelayFor(3, 0.5f, DelayFor.WaitModes.ConcurrentFirst), 3),
            (new DelayFor(100, 0.5f, DelayFor.WaitModes.ConcurrentFirst), 30),
            (new DelayFor(3, 0.5f, DelayFor.WaitModes.ConcurrentLast), 30),
        };
        // All coroutines start on this frame, so each expected count is measured from it.
        int start = Time.frameCount;
        var resumed = new int[cases.Length][];
        for (int i = 0; i < cases.Length; i++)
        {
            resumed[i] = new[] { -1 };
            host.StartCoroutine(Wait(cases[i].delay, resumed[i]));
        }
        // Sixty steps cover the longest case, 34 frames.
        DemoScene.Step(60);
        for (int i = 0; i < cases.Length; i++)
            Assert.Equal(cases[i].frames, resumed[i][0] - start);
    }

    [Fact]
    public void DrawLineArrowDrawsLineAndFourHeadRays()
    {
        EngineHost.Reset();
        DrawLineArrow.ForGizmo(Vector3.zero, Vector3.forward);
        DrawLineArrow.ForDebug(Vector3.zero, Vector3.forward, Color.red);
        Assert.Equal(10, EngineHost.Lines.Count);
        for (int i = 0; i < 10; i++)
        {
            var line = EngineHost.Lines[i];
            Assert.Equal(i < 5, line.gizmo);
            Assert.Equal(i < 5 ? Color.white : Color.red, line.color);
            if (i % 5 == 0)
            {
                Assert.Equal(Vector3.zero, line.start);
                Assert.Equal(Vector3.forward, line.end);
                continue;
            }
            // Each of the other four is a head ray from the tip, 0.25 long and 20 degrees off
            // pointing back.
            Assert.Equal(Vector3.forward, line.start);
            Assert.Equal(0.25f, (line.end - line.start).magnitude, 4);
            Assert.Equal(20f, Vector3.Angle(line.end - line.start, Vector3.back), 2);
        }
    }

    [Fact]
    public void IconIsSetClearedWithNoneAndRemoved()
    {
        EngineHost.Reset();
        var go = new GameObject("Marker");
        go.SetIcon(GizmoIconUtility.LabelIcon.Red);
        Assert.Equal(GizmoIconUtility.LabelIcon.Red, GizmoIconUtility.GetIcon(go));
        // Setting None clears the icon, just as RemoveIcon does below.
        go.SetIcon(GizmoIconUtility.LabelIcon.None);
        Assert.Null(GizmoIconUtility.GetIcon(go));
        go.SetIcon(GizmoIconUtility.Icon.DiamondBlue);
        go.RemoveIcon();
        Assert.Null(GizmoIconUtility.GetIcon(go));
    }
}
