/*
 * Checks that ThreadsManager starts worker threads and that work a worker queues for the main
 * thread runs there once GameHarness pumps engine frames. This covers a fire-and-forget call, a
 * call whose result goes back to the waiting worker, and a thread started in safe mode with an
 * argument.
 */
using System.Threading;
using ThreadUnity;
using UnityEngine;
using Xunit;

public class ThreadsManagerTests
{
    [Fact]
    public void CallFromAWorkerRunsOnTheMainThreadInTheNextFrame()
    {
        GameHarness.Run(() =>
        {
            GameHarness.Launch();
            string ranOn = null;
            Thread worker = ThreadsManager.StartThread(() =>
            {
                ThreadsManager.ExecInMainThread(() => { ranOn = Thread.CurrentThread.Name; }, true);
            });
            // Pumps up to 100 frames, 5 ms apart, so the queued call gets a frame to run in. The
            // loop stops early once the worker exits, and the assert below fails if it never does.
            for (int i = 0; i < 100 && worker.IsAlive; i++)
            {
                Engine.Frame();
                Thread.Sleep(5);
            }
            Assert.False(worker.IsAlive);
            Assert.Equal("main", ranOn);
        });
    }

    [Fact]
    public void ReturnCallHandsTheMainThreadsResultToTheWorker()
    {
        GameHarness.Run(() =>
        {
            GameHarness.Launch();
            object result = null;
            Thread worker = ThreadsManager.StartThread(() =>
            {
                // The worker blocks here until a frame runs the lambda on the main thread, so the
                // pumping loop below is what lets it finish.
                result = ThreadsManager.ExecInMainThreadReturn(() => new GameObject("made on main"));
            });
            for (int i = 0; i < 100 && worker.IsAlive; i++)
            {
                Engine.Frame();
                Thread.Sleep(5);
            }
            Assert.Equal("made on main", ((GameObject)result).name);
        });
    }

    [Fact]
    public void AThreadWithAnArgumentInSafeModeRunsWithIt()
    {
        GameHarness.Run(() =>
        {
            GameHarness.Launch();
            object received = null;
            Thread worker = ThreadsManager.StartThread(argument => { received = argument; }, "chunk 3", ThreadPriority.Normal, true);
            // Join waits at most one second and no frames are pumped, so this body runs without
            // help from the main thread.
            worker.Join(1000);
            Assert.Equal("chunk 3", received);
        });
    }
}
