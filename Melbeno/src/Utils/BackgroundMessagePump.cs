/*
 * Runs a hidden WinForms window on its own background STA thread, so that other code can get a
 * handle that receives window messages without showing a form. The constructor starts the thread
 * and blocks until that thread has built a MessagePumpContext, which creates the hidden
 * MessageReceiverWnd. The thread then runs Application.Run on the context. StopMessagePump
 * disposes the window, and the window's Disposed handler calls ExitThread, which ends the thread's
 * message loop.
 */
namespace Melbeno.Utils;

using System;
using System.Threading;
using System.Windows.Forms;

public class BackgroundMessagePump
{
    public BackgroundMessagePump()
    {
        StartMessagePump();
    }

    private System.Threading.Thread _messagePumpThread;
    private MessagePumpContext _messagePumpContext;
    private EventWaitHandle _threadStartedEvent;

    public IntPtr ReceiverHandle => _messagePumpContext.ReceiverWndHandle;
    public Control ReceiverControl => _messagePumpContext.ReceiverForm;

    protected void StartMessagePump()
    {
        _threadStartedEvent = new EventWaitHandle(false, EventResetMode.AutoReset);
        _messagePumpThread = new Thread(runMessagePumpThreadEntry)
        {
            Name = "Melbeno.Utils.BackgroundMessagePump" + DateTime.Now.ToString()
        };
        _messagePumpThread.SetApartmentState(ApartmentState.STA);
        // Being a background thread, it does not keep the process alive at shutdown.
        _messagePumpThread.IsBackground = true;
        _messagePumpThread.Start();
        // Blocks until the new thread has assigned _messagePumpContext. Without this wait,
        // ReceiverHandle could be read while the context is still null.
        _threadStartedEvent.WaitOne();
    }

    public void StopMessagePump()
    {
        _messagePumpContext.Exit();
    }

    [STAThread]
    private void runMessagePumpThreadEntry()
    {
        _messagePumpContext = new MessagePumpContext();
        _threadStartedEvent.Set();
        Application.Run(_messagePumpContext);
    }
}

internal class MessageReceiverWnd : Form
{
    internal MessageReceiverWnd()
    {
        // Creating the handle in the constructor binds the window to the pump thread that
        // constructs it, before Application.Run starts.
        if (!IsHandleCreated)
        {
            this.CreateHandle();
        }
    }

    public new IntPtr Handle
    {
        get
        {
            if (InvokeRequired)
            {
                // Calls from other threads are marshalled onto the pump thread to read the handle.
                return (IntPtr)Invoke(new Func<IntPtr>(() => base.Handle));
            }
            else
            {
                return base.Handle;
            }
        }
    }

    public new void Close()
    {
        if (InvokeRequired)
        {

            // Disposing on the owning thread raises Disposed there, which leads to ExitThread on
            // the pump's own loop.
            Invoke(() => base.Dispose());
        }
        else
        {
            base.Dispose();
        }
    }
}

internal class MessagePumpContext : ApplicationContext
{
    private MessageReceiverWnd _msgReceiver;

    public IntPtr ReceiverWndHandle
    {
        get
        {
            return _msgReceiver.Handle;
        }
    }

    public void Exit()
    {
        _msgReceiver.Close();
    }
    public MessagePumpContext()
    {
        _msgReceiver = new MessageReceiverWnd();
        _msgReceiver.Visible = false;
        _msgReceiver.Disposed += new EventHandler(MsgReceiver_OnDisposed);
    }

    public Form ReceiverForm => _msgReceiver;

    private void MsgReceiver_OnDisposed(object sender, EventArgs e)
    {
        base.ExitThread();
    }

}
