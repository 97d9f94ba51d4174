/*
 * Runs an action once after a delay using a System.Timers.Timer, optionally posting it into a
 * SynchronizationContext. Each call swaps in a new handler and re-arms the one-shot timer, so
 * repeated calls within the delay act as a debounce.
 */
namespace Melbeno.Utils;

using System;
using System.Threading;
using System.Timers;


public class DelayRunner
{
    private readonly System.Timers.Timer _timer = new System.Timers.Timer();
    private ElapsedEventHandler _elapsed;

    /// <summary>
    /// run method in caller's context
    /// </summary>
    /// <param name="delayMillisenconds"></param>
    /// <param name="actionToRun"></param>
    public void DelayRunInCallerSyncContext(int delayMillisenconds, Action actionToRun)
    {
        // Captures the caller's context at call time. On a thread without a context it is null,
        // and the action runs on the timer's pool thread.
        DelayRun(delayMillisenconds, actionToRun, SynchronizationContext.Current);
    }

    public void DelayRun(int delayMillisenconds, Action actionToRun, SynchronizationContext runContext = null)
    {
        this._timer.Interval = delayMillisenconds;
        // Only the latest action stays on the timer.
        this._timer.Elapsed -= _elapsed;
        _elapsed = (s, e) =>
        {
            if (runContext != null)
            {
                // Send blocks the timer thread until the action has finished in the target
                // context.
                runContext.Send(_ => actionToRun(), null);
            }
            else
            {
                actionToRun();
            }
        };
        this._timer.Elapsed += _elapsed;
        // With AutoReset false the timer fires once per arming, and Enabled arms it again for the
        // next call.
        this._timer.AutoReset = false;
        this._timer.Enabled = true;
    }
}
