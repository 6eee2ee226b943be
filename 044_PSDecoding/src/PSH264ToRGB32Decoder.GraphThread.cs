using System;
using System.Threading;
using System.Windows.Threading;

namespace PSDecoding
{
    public sealed partial class PSH264ToRGB32Decoder
    {
        /// <summary>
        /// Runs the action on the graph thread and waits for it, as Dispatcher.Invoke does, through BeginInvoke and an
        /// event (Mono's dispatcher queues work from other threads but cannot wait for it). The action's exception is
        /// thrown here.
        /// </summary>
        private void InvokeOnGraphThread(Action method)
        {
            Exception error = null;
            using (var done = new ManualResetEvent(false))
            {
                GraphDispatcher.BeginInvoke(DispatcherPriority.Send, new Action(delegate ()
                {
                    try
                    {
                        method();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                }));
                done.WaitOne();
            }
            if (error != null)
                throw error;
        }

        /// <summary>Ends the graph thread's dispatcher from its own queue without waiting.</summary>
        private void ShutdownGraphThread()
        {
            Dispatcher dispatcher = GraphDispatcher;
            dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(dispatcher.InvokeShutdown));
        }
    }
}
