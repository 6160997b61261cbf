/*
 * Tests the timeline's transport controls: frame stepping, scrubbing, play and pause through
 * buttons, keys and the toggle, speed steps, stopping or looping at the ends, and stopping when a
 * new document replaces the sequence. Sample runs one frame and records the real-time window
 * around it. AssertSpeed takes two samples 250 ms apart and bounds how far CurrentTimeIndex may
 * have moved at a given speed. Duration and Frame are the values of a new sequence that the
 * assertions rely on.
 */
using System.Diagnostics;
using Xunit;

/// <summary>Job 13: playback and the time bar. Frames advance 1/60 s, but playback runs on a real stopwatch, so times are checked by bounds.</summary>
public class PlaybackJobTests
{
    const string T = "Canvas/Lower/Timeline/TemporalManager/";
    const float Duration = 10, Frame = 1 / 30f;
    /// <summary>
    /// Static, so every sample in every test reads the same time base.
    /// </summary>
    static readonly Stopwatch Clock = Stopwatch.StartNew();

    /// <summary>Runs one frame and returns the time it reached with the real-time window the frame ran in.</summary>
    static (float time, double from, double to) Sample(SequenceModel seq)
    {
        double from = Clock.Elapsed.TotalSeconds;
        Player.Run("frames 1");
        // The frame's time advance happened somewhere between from and to, so both ends are kept
        // to bound it.
        return (seq.CurrentTimeIndex, from, Clock.Elapsed.TotalSeconds);
    }

    /// <summary>Asserts the playback speed over a real-time pause: the time moved by speed times the real time between the two frames.</summary>
    static void AssertSpeed(SequenceModel seq, float speed)
    {
        var a = Sample(seq);
        // At speed 1 this pause moves the time by roughly 0.25 s.
        Thread.Sleep(250);
        var b = Sample(seq);
        float moved = b.time - a.time;
        // The real time between the frames lies between b.from - a.to and b.to - a.from. A
        // negative speed flips the products, so the bounds swap. For speed 2 with windows (0,
        // 0.01) and (0.26, 0.27) the range is 0.5 to 0.54, widened by 1e-3; speed 0 allows only
        // ±1e-3.
        Assert.InRange(moved, (float)(speed * (speed > 0 ? b.from - a.to : b.to - a.from)) - 1e-3f, (float)(speed * (speed > 0 ? b.to - a.from : b.from - a.to)) + 1e-3f);
    }

    /// <summary>
    /// Both dumps run in one script, and the current time text is the first quoted string.
    /// </summary>
    static string Texts() { return Player.Run("dump " + T + "Current Time - Text\ndump " + T + "Total Time - Text"); }

    [Fact]
    public void PlayPauseFirstNextPreviousAndScrubbingMoveTheTimeAndItsTexts()
    {
        SequenceModel seq = TestScene.OpenNewSequence();
        // The texts read minutes:seconds:milliseconds, here 0 s and the 10 s duration.
        Assert.Equal("Current Time - Text \"00:00:000\"\nTotal Time - Text \"00:10:000\"\n", Texts());

        Player.Run("click \"" + T + "Next Frame - Button\"");
        // One step is 1/30 s, which the text shows as 033 ms.
        Assert.Equal(Frame, seq.CurrentTimeIndex, 5);
        Assert.Contains("\"00:00:033\"", Texts());
        Player.Run("key right\nkey right\nclick \"" + T + "Previous Frame - Button\"");
        // Two right keys and one previous from one frame give 1 + 2 - 1 = 2 frames.
        Assert.Equal(2 * Frame, seq.CurrentTimeIndex, 5);
        Player.Run("key left\nkey left\nkey left");
        // Three left keys from two frames stop at 0 instead of going negative.
        Assert.Equal(0f, seq.CurrentTimeIndex);

        // The slider counts milliseconds from 0 to 10000, so 2500 is 2.5 s.
        Assert.Contains("[slider 2500 of 0..10000]", Player.Run("slide \"" + T + "Time - Slider\" 2500\ndump " + T + "Time - Slider"));
        Assert.Equal(2.5f, seq.CurrentTimeIndex, 5);
        Assert.Contains("\"00:02:500\"", Texts());
        Player.Run("click \"" + T + "First Frame - Button\"");
        Assert.Equal(0f, seq.CurrentTimeIndex);
        // Home returns to 0, as the First Frame button does.
        Player.Run("slide \"" + T + "Time - Slider\" 2500\nkey home");
        Assert.Equal(0f, seq.CurrentTimeIndex);

        // Play button, pause button, space toggles, the play toggle: each starts or stops at speed 1.
        foreach (var (play, pause) in new[] { ("click \"" + T + "Play Forward - Button\"", "click \"" + T + "Pause - Button\""),
            ("key space", "key space"), ("click \"" + T + "Play - Toggle\"", "click \"" + T + "Play - Toggle\""), ("key l", "key k") })
        {
            Assert.Contains("[on]", Player.Run(play + "\ndump " + T + "Play - Toggle"));
            AssertSpeed(seq, 1);
            Assert.Contains("[off]", Player.Run(pause + "\ndump " + T + "Play - Toggle"));
            AssertSpeed(seq, 0);
        }
        // Four plays at speed 1, each held for at least a 250 ms pause, move the time about 1 s;
        // 0.9 allows timing slack.
        Assert.InRange(seq.CurrentTimeIndex, 0.9f, Duration);
        Assert.Equal(TemporalManager.SecondsToMSMs(seq.CurrentTimeIndex), Texts().Split('"')[1]);

        // Scrubbing while playing pauses.
        Player.Run("key l\nslide \"" + T + "Time - Slider\" 5000");
        Assert.Contains("[off]", Player.Run("dump " + T + "Play - Toggle"));
        AssertSpeed(seq, 0);
        Assert.Equal(5f, seq.CurrentTimeIndex, 5);
    }

    [Fact]
    public void RepeatedPressesSpeedUpToFourTimesEitherWay()
    {
        SequenceModel seq = TestScene.OpenNewSequence();
        // Each l press raises the forward speed by one: two presses from stopped give 2, and four
        // more stay at the cap of 4.
        Player.Run("key l\nkey l");
        AssertSpeed(seq, 2);
        Player.Run("key l\nkey l\nkey l\nkey l");
        AssertSpeed(seq, 4);

        // From 9 s, j starts backward at -1; five more presses stop at -4.
        Player.Run("slide \"" + T + "Time - Slider\" 9000\nkey j");
        AssertSpeed(seq, -1);
        Player.Run("key j\nkey j\nkey j\nkey j\nkey j");
        AssertSpeed(seq, -4);
        // Play forward adds one to the speed, so backward 4x becomes backward 3x.
        Player.Run("key l");
        AssertSpeed(seq, -3);
    }

    [Fact]
    public void PlaybackStopsAtTheEndsOrLoopsWithTheLoopToggle()
    {
        SequenceModel seq = TestScene.OpenNewSequence();
        string toggles() => Player.Run("dump " + T + "Play - Toggle\ndump " + T + "Loop - Toggle");

        // 9990 ms is 0.01 s before the end, and the 50 ms sleep makes the next frame overshoot.
        // The time clamps to the duration and playback stops.
        Player.Run("slide \"" + T + "Time - Slider\" 9990\nkey l");
        Thread.Sleep(50);
        Player.Run("frames 1");
        Assert.Equal(Duration, seq.CurrentTimeIndex);
        Assert.Contains("Play - Toggle [off]", toggles());
        Player.Run("key l\nframes 2");
        // Pressing play at the end does not move the time past it.
        Assert.Equal(Duration, seq.CurrentTimeIndex);

        Player.Run("slide \"" + T + "Time - Slider\" 10\nkey j");
        Thread.Sleep(50);
        Player.Run("frames 1");
        Assert.Equal(0f, seq.CurrentTimeIndex);
        Assert.Contains("Play - Toggle [off]", toggles());

        // Ctrl+L turns looping on; from the same starting points playback now wraps around and
        // keeps playing at the same speed.
        Assert.Contains("Loop - Toggle [on]", Player.Run("key ctrl+l\ndump " + T + "Loop - Toggle"));
        Player.Run("slide \"" + T + "Time - Slider\" 9990\nkey l");
        Thread.Sleep(50);
        Player.Run("frames 1");
        Assert.InRange(seq.CurrentTimeIndex, 0f, 0.5f);
        Assert.Contains("Play - Toggle [on]", toggles());
        AssertSpeed(seq, 1);

        Player.Run("slide \"" + T + "Time - Slider\" 10\nkey j");
        Thread.Sleep(50);
        Player.Run("frames 1");
        Assert.InRange(seq.CurrentTimeIndex, Duration - 0.5f, Duration);
        Assert.Contains("Play - Toggle [on]", toggles());
        AssertSpeed(seq, -1);

        Assert.Contains("Loop - Toggle [off]", Player.Run("click \"" + T + "Loop - Toggle\"\ndump " + T + "Loop - Toggle"));

        // A new document takes the playing sequence away: playback stops with it.
        Player.Log.Clear();
        Assert.Contains("Play - Toggle [off]", Player.Run("key ctrl+n\nframes 2\ndump " + T + "Play - Toggle"));
        Assert.DoesNotContain(Player.Log, l => l.Contains("Exception"));
    }
}
