/*
 * Samples this process's CPU load in the background and reports an average over a recent period.
 * The static constructor starts CPUProc, which reads a "% Processor Time" counter into a queue,
 * caps the queue at CPU_COUNTER_LENGTH samples and reschedules itself after CPU_COUNTER_STEP ms.
 * GetCPU copies the queue under f_lock and averages the newest samples. Initialize has an empty
 * body; calling it only forces the static constructor to run, so sampling starts early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;

namespace PSVideoIntrf
{
  public static class PSPerformance
  {
    public const int CPU_COUNTER_STEP = 100;

    public const int CPU_COUNTER_LENGTH = 100;

    static object f_lock;

    static PerformanceCounter f_cpu_counter;

    static Queue<float> f_cpu_queue;

    /// <summary>
    /// Finds the counter instance name for a process by matching each "Process" instance's "ID
    /// Process" value against pid; throws KeyNotFoundException if no instance matches.
    /// </summary>
    static string GetProcessInstance(int pid)
    {
      var cat = new PerformanceCounterCategory("Process");
      foreach(var inst in cat.GetInstanceNames())
      {
        var cnt = new PerformanceCounter("Process", "ID Process", inst, readOnly: true);
        if ((int)cnt.RawValue == pid)
          return inst;
      }

      throw new KeyNotFoundException();
    }

    /// <summary>
    /// Any failure while sampling is swallowed and the next run is scheduled anyway, so sampling
    /// keeps retrying even if the counter cannot be created.
    /// </summary>
    static void CPUProc()
    {
      try
      {
        lock(f_lock)
        {
          if(f_cpu_counter == null)
            f_cpu_counter = new PerformanceCounter("Process", "% Processor Time", GetProcessInstance(Process.GetCurrentProcess().Id), readOnly: true);

          // Drops the oldest samples so at most 100 remain, which covers at least ten seconds at
          // 100 ms steps.
          while(f_cpu_queue.Count >= PSPerformance.CPU_COUNTER_LENGTH)
            f_cpu_queue.Dequeue();

          f_cpu_queue.Enqueue(f_cpu_counter.NextValue());
        }
      }
      catch
      { }

      Task.Delay(PSPerformance.CPU_COUNTER_STEP).ContinueWith(t => CPUProc());
    }

    static PSPerformance()
    {
      f_lock = new object();
      f_cpu_counter = null;
      f_cpu_queue = new Queue<float>(PSPerformance.CPU_COUNTER_LENGTH);

      Task.Factory.StartNew(CPUProc);
    }

    public static void Initialize()
    {
    }

    /// <summary>
    /// Averages the newest period / CPU_COUNTER_STEP samples, clamped to between 1 and the queue
    /// length, then divides by the core count. Example: with period 1000 it uses the last 10
    /// samples; on 8 cores with each sample at 200, the result is 25. With an empty queue the count
    /// becomes 0 and the result is NaN.
    /// </summary>
    public static float GetCPU(int period = 1000)
    {
      if (period < 0) throw new ArgumentOutOfRangeException(nameof(period));

      float[] cpu;
      lock (f_lock)
        cpu = f_cpu_queue.ToArray();

      int period_length = period / PSPerformance.CPU_COUNTER_STEP;
      if (period_length == 0)
        period_length = 1;
      if (period_length > cpu.Length)
        period_length = cpu.Length;

      float sum = 0;
      for(int i = cpu.Length - period_length; i < cpu.Length; i++)
        sum += cpu[i];

      return (sum / period_length / Environment.ProcessorCount);
    }
  }
}
