/*
 * Temporarily caps the thread pool's worker threads. SetMaxWorkerThreads records the current
 * maxima before setting the new cap, and disposing the returned settings restores them, so the
 * call fits a using block.
 */
using System.Threading;

namespace IxriVia.Utilities
{
  public static class ThreadUtils
  {
    public struct ThreadPoolSettings : System.IDisposable
    {
      public int WorkerThreads;
      public int CompletionPortThreads;

      public void Dispose()
      {
        ThreadPool.SetMaxThreads(WorkerThreads, CompletionPortThreads);
      }
    }

    public static ThreadPoolSettings SetMaxWorkerThreads(int maxThreads)
    {
      ThreadPoolSettings poolSettings;
      ThreadPool.GetMaxThreads(out poolSettings.WorkerThreads,
          out poolSettings.CompletionPortThreads);
      ThreadPool.SetMaxThreads(maxThreads, poolSettings.CompletionPortThreads);
      return poolSettings;
    }
  }
}
