/*
 * Wraps a Stopwatch and adds a settable offset, so elapsed time can continue from a saved value;
 * Reset clears both the offset and the stopwatch.
 */
using System.Diagnostics;
using System;

public class AccurateTimer{

    private Stopwatch _timer;
    private TimeSpan _offset = new TimeSpan();

    public AccurateTimer() {
        _timer = new Stopwatch();
    }

    public void Start() {
        _timer.Start();
    }

    public void Stop() {
        _timer.Stop();
    }

    public void SetOffset(TimeSpan offsetElapsedTimeSpan) {
        _offset = offsetElapsedTimeSpan;
    }

    public void Reset() {
        SetOffset(new TimeSpan(0, 0, 0));
        _timer.Reset();
    }

    public float ElapsedSeconds() {
        // Ticks are 100 ns, so a 2 s offset plus 0.5 s of running gives 25,000,000 ticks, or 2.5.
        return ElapsedTicks() / 10000000f;
    }

    public long ElapsedTicks() {
        return _timer.Elapsed.Ticks + _offset.Ticks;
    }
}
