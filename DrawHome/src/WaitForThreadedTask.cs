using UnityEngine;
using System;
using System.Threading;

/// <summary>
/// 在线程中执行任务，协程等待任务结束
/// </summary>
public class WaitForThreadedTask : CustomYieldInstruction
{
    private volatile bool isRunning = true;

    public WaitForThreadedTask(Action task, System.Threading.ThreadPriority priority)
    {
        Thread thread = new Thread(() =>
        {
            // A failing task is logged, as Unity logs a failing thread, and the wait ends.
            try
            {
                task();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            isRunning = false;
        });
        thread.Priority = priority;
        thread.IsBackground = true;
        thread.Start();
    }

    public override bool keepWaiting
    {
        get { return isRunning; }
    }
}
