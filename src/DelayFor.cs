using UnityEngine;

/// <summary>
/// Yield instruction waiting for frames, seconds or a mix of both, chosen by waitMode.
/// </summary>
[System.Serializable]
public class DelayFor : CustomYieldInstruction {
    /// <summary>
    /// This enum is for selecting what mode to wait in. 
    /// </summary>
    public enum WaitModes {
        /// <summary> This mode does 2 things: It disables waiting and fast-tracks this yield instruction to pass the wait check. </summary>
        None = 0,

        /// <summary> Wait for frames, not to exceed the time given if seconds were also added. Zero represents only seconds being present. </summary>
        Frames = 100,

        /// <summary> Wait for seconds, not to exceed the frames given if frames were also added. Zero represents only frames being present. </summary>
        Seconds = 200,

        /// <summary> Wait for frames if they are not zero. If frames are zero, wait for seconds. </summary>
        NotZero = 300,

        /// <summary> Wait for the frames as well as time cumulatively if both are not zero, else ignore the zero one. </summary>
        CumulativeFramesThenSeconds = 400,

        /// <summary> Wait for seconds then frames as opposed, ie cumulatively, if both are not zero, else ignore the zero one. </summary>
        CumulativeSecondsThenFrames = 500,

        /// <summary> Wait for whichever happens first: N frames or N seconds, as long as they both are above zero. </summary>
        ConcurrentFirst = 600,

        /// <summary> Wait until both the frames and the seconds have passed. </summary>
        ConcurrentLast = 700,
    }

    /// <summary>
    /// The frames to wait in total.
    /// </summary>
    public int frames;

    /// <summary>
    /// The seconds to wait in total. 
    /// </summary>
    public float seconds;

    /// <summary>
    /// Represents the divergent modes by which this CustomYieldInstruction will wait.
    /// </summary>
    public WaitModes waitMode;

    /// <summary>
    /// The current frames passed on countdown.
    /// </summary>
    protected int framesPassed;

    /// <summary>
    /// Reset when awakened or disabled.
    /// </summary>
    protected float startTime;

    /// <summary>
    /// The current wait mode we're going to wait in, cached if we're cumulating to avoid limiting constraints by overwriting the waitMode.
    /// </summary>
    protected WaitModes currentWaitMode;

    /// <summary>
    ///  By default, resetTimers on both seconds and frames and pick the default waitmode that is possible with the current traits of waitframes and seconds.
    ///  Waitmode overrides, as such, pick the first found non-zero condition (frames, then seconds). Set waitFrames on 0 to only wait seconds, or vice-versa.
    /// </summary>
    public DelayFor(int frames, float seconds, WaitModes waitMode = WaitModes.NotZero) {
        this.frames = frames;
        this.seconds = seconds;
        this.waitMode = waitMode;
        // Timers must be reset before choosing the mode, since the cumulative checks read
        // framesPassed and startTime.
        ResetTimers();

        // Seeded with waitMode so ChooseCurrentWaitMode sees the cumulative value and returns its
        // first phase.
        currentWaitMode = this.waitMode;
        currentWaitMode = ChooseCurrentWaitMode(waitMode);
    }

    /// <summary>
    /// By reference, copy another DelayFor and add on extra frames or seconds. The constructor option combining these parameters doesn't allow for customized mode.
    /// </summary>
    /// <param name="source">The delayFor being used as the parameter source.</param>
    /// <param name="extraFrames">The extra frames to append to the prefab frames.</param>
    /// <param name="extraSeconds">The extra seconds to append to the prefab seconds.</param>
    public DelayFor(DelayFor source, int extraFrames = 0, float extraSeconds = 0f) {
        // Copies counts and mode only; timers restart now, not from the source's start.
        frames = source.frames + extraFrames;
        seconds = source.seconds + extraSeconds;
        waitMode = source.waitMode;
        ResetTimers();

        currentWaitMode = waitMode;
        currentWaitMode = ChooseCurrentWaitMode(waitMode);
    }

    /// <summary>
    /// Wait for the exact amount given by delayFrames.
    /// </summary>
    /// <param name="frames"> How many frames to wait in total. Used as the exact time to wait. </param>
    public DelayFor(int frames) {
        this.frames = frames;
        this.seconds = 0;
        waitMode = WaitModes.Frames;
        ResetTimers();

        currentWaitMode = waitMode;
        // Zero or negative frames give None, so the yield finishes at once.
        currentWaitMode = ChooseCurrentWaitMode(waitMode);
    }

    /// <summary>
    /// Wait for the amount of seconds given.
    /// </summary>
    /// <param name="seconds"> The seconds to wait in total. Used as the exact wait time.</param>
    public DelayFor(float seconds) {
        this.frames = 0;
        this.seconds = seconds;
        waitMode = WaitModes.Seconds;
        ResetTimers();

        currentWaitMode = waitMode;
        currentWaitMode = ChooseCurrentWaitMode(waitMode);
    }

    /// <summary>
    /// Wait for as long as there are more delays incoming.
    /// </summary>
    public override bool keepWaiting {
        get {
            // None, also chosen when counts are zero, ends the wait on the first check.
            if (currentWaitMode == WaitModes.None) {
                // None
                return false;
            } else
            switch (currentWaitMode) {
                case WaitModes.Frames:
                    if (framesPassed < frames) {
                        // Counted per check, so frames means number of keepWaiting calls; with
                        // frames 3 it returns true three times.
                        framesPassed = framesPassed + 1;
                        return true;
                    } else {
                        if (waitMode == WaitModes.CumulativeFramesThenSeconds) {
                            // In the frames-then-seconds mode, the clock restarts here so the
                            // seconds count only from this point.
                            ResetTimers();
                            currentWaitMode = WaitModes.Seconds;
                            return true;
                        } else {
                            return false;
                        }
                    
                    }
                case WaitModes.Seconds:
					if (Time.time - startTime < seconds) {
						return true;
					} else {
						if (waitMode == WaitModes.CumulativeSecondsThenFrames) {
							// In the seconds-then-frames mode, the frame count restarts so frames
							// count after the seconds.
							ResetTimers();
                            currentWaitMode = WaitModes.Frames;
							return true;
						}
					}
					return false;
				case WaitModes.ConcurrentFirst:
					// Ends when either limit is reached; a zero count ends it on the first check.
					if (Time.time - startTime < seconds && framesPassed < frames) {
						framesPassed++;
						return true;
					} else {
						framesPassed++;
						return false;
					}
				case WaitModes.ConcurrentLast:
					// Keeps waiting until both limits have passed.
					if (Time.time - startTime < seconds || framesPassed < frames) {
						// from a concurrent, wait for both if they are both above zero.
						framesPassed++;
						return true;
					} else {
						framesPassed++;
						return false;
					}
				default:
					return false;
			}
				

        }
    }

    /// <summary>
    /// Waiting is active when either frames or seconds are above 0.
    /// </summary>
    public bool IsNotZero() {

        // Any mix other than plain frames or seconds counts as active if either value is positive.
        switch (waitMode) {
            case WaitModes.None:
                return false;
            case WaitModes.Frames:
                return frames > 0;
            case WaitModes.Seconds:
                return seconds > 0;
            default:
                return (frames > 0 || seconds > 0);
        }
    }

    /// <summary>
    /// Resets the frame counter and/or the start time.
    /// </summary>
    protected virtual void ResetTimers(bool resetFrames = true, bool resetSeconds = true) {
        // Both parts reset by default; the flags let one count be kept.
        if(resetFrames) {
            framesPassed = 0;
        }
        if(resetSeconds)
            startTime = Time.time;
    }

    protected virtual WaitModes ChooseCurrentWaitMode(WaitModes originalWaitMode) {
        // Zero counts for the current mode collapse to None so the wait ends immediately.
        if (!IsNotZero()) {
            return WaitModes.None;
        }

        switch (originalWaitMode) {
            case WaitModes.None:
                break;
            case WaitModes.Seconds:
                break;
            case WaitModes.Frames:
                break;
            case WaitModes.NotZero:
                // Frames are preferred when both are positive; seconds are used only if frames are
                // zero.
                if (frames > 0) {
                    return WaitModes.Frames;
                }else if (seconds > 0) {
                    return WaitModes.Seconds;
                }
                break;
            case WaitModes.CumulativeFramesThenSeconds:
                if (currentWaitMode == WaitModes.CumulativeFramesThenSeconds) {
                    return WaitModes.Frames;
                }
                else if (currentWaitMode == WaitModes.Frames && framesPassed >= frames) {
                    ResetTimers();
                    return WaitModes.Seconds;
                }
                break;
            case WaitModes.CumulativeSecondsThenFrames:
                if (currentWaitMode == WaitModes.CumulativeSecondsThenFrames) {
                    return WaitModes.Seconds;
                }
                else if (currentWaitMode == WaitModes.Seconds && (seconds + startTime) >= Time.time) {
                    ResetTimers();
                    return WaitModes.Frames;
                }
                break;
            case WaitModes.ConcurrentFirst:
                break;
            case WaitModes.ConcurrentLast:
                break;
            default:
                break;
        }
        return currentWaitMode;
    }
}
