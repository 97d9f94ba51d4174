/*
 * Wraps a delegate and its arguments as an ICommand, so the call can be stored and run later
 * through Run. The arguments are captured at construction, and each Run passes the same captured
 * values.
 */
using System;

namespace Melbeno.Patterns.Command
{
  public class ActionCommand : ICommand
  {
    private readonly Action _action;

    public ActionCommand(Action cmd)
    {
      _action = cmd;
    }

    public virtual void Run()
    {
      _action();
    }
  }

  public class ActionCommand<TParam> : ICommand
  {
    private readonly Action<TParam> _action;
    private readonly TParam _arg;

    public ActionCommand(Action<TParam> cmd, TParam arg)
    {
      _action = cmd;
      _arg = arg;
    }

    public virtual void Run()
    {
      _action(_arg);
    }
  }

  public class ActionCommand<TParam1, TParam2> : ICommand
  {
    private readonly Action<TParam1, TParam2> _action;
    private readonly TParam1 _arg1;
    private readonly TParam2 _arg2;

    public ActionCommand(Action<TParam1, TParam2> cmd, TParam1 arg1, TParam2 arg2)
    {
      _action = cmd;
      _arg1 = arg1;
      _arg2 = arg2;
    }

    public virtual void Run()
    {
      _action(_arg1, _arg2);
    }
  }

  public class MultiArgsCommand : ICommand
  {
    private readonly Delegate _delegate;
    private readonly object[] _args;

    public MultiArgsCommand(Delegate cmd, params object[] args)
    {
      _delegate = cmd;
      _args = args;
    }

    public virtual void Run()
    {
      // DynamicInvoke binds the stored array at run time, so a wrong argument count or type shows
      // up only when Run is called. Exceptions thrown by the target arrive wrapped in
      // TargetInvocationException.
      _delegate.DynamicInvoke(_args);
    }
  }
}
