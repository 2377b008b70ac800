/*
 * Checks three timing rules: a FunctionTimer fires once after its delay, only the unscaled timer
 * runs while timeScale is zero, and a FunctionUpdater stops after its function first returns true.
 */
using UnityEngine;
using Xunit;

// The game's timers, which the menus and the overmap rest on, in a scene of their own.
public class FunctionTimerTests : GameTest
{
    public FunctionTimerTests()
    {
        Start("Empty");
        FunctionTimer.Init_Static();
        FunctionUpdater.Init_Static();
    }

    [Fact]
    public void TimerFiresOnceAfterItsDelayAndUnscaledOnesRunWhileTimeIsStopped()
    {
        if (RunFresh()) return;
        int fired = 0;
        FunctionTimer.NewFunc(() => fired++, 1f);
        // At 30 frames a second the 1 s delay ends near frame 30: not yet at 29, fired by 31, and
        // not again in 30 more.
        Frames(29);
        Assert.Equal(0, fired);
        Frames(2);
        Assert.Equal(1, fired);
        Frames(30);
        Assert.Equal(1, fired);

        int scaled = 0, unscaled = 0;
        Time.timeScale = 0f;
        FunctionTimer.NewFunc(() => scaled++, 0.5f);
        FunctionTimer.NewFunc(() => unscaled++, 0.5f, "pause", true);
        // Twenty frames pass the 0.5 s delay in real time.
        Frames(20);
        Assert.Equal(1, unscaled);
        Assert.Equal(0, scaled);
    }

    [Fact]
    public void UpdaterStopsOnceItsFunctionReturnsTrue()
    {
        if (RunFresh()) return;
        int calls = 0;
        // The function first returns true on its third call, so ten frames still leave three
        // calls.
        FunctionUpdater.NewFunc(() => ++calls == 3);
        Frames(10);
        Assert.Equal(3, calls);
    }
}
