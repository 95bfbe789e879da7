/*
 * Supplies ProcessTask, Task<TResult>.Factory, Parallel.For and Parallel.Invoke in the
 * System.Threading.Tasks namespace, built on dedicated threads. ProcessTask runs a function on a
 * new thread and passes its result or exception to whoever reads Result. Parallel.For splits the
 * index range into one contiguous chunk per processor and passes the chunks to Invoke. Invoke runs
 * the first action on the calling thread and the rest on new threads, joins them all, and rethrows
 * a failure.
 */
using System;
using System.Linq;
using System.Threading;

namespace System.Threading.Tasks
{
    public class ProcessTask<TResult>
    {
        /// <summary>
        /// StartNew replaces _thread each time, and Result needs StartNew to have been called
        /// first.
        /// </summary>
        private Thread _thread = null;
        private TResult _result;
        private Exception _error;

        public ProcessTask<TResult> StartNew(Func<TResult> func)
        {
            _thread = new Thread(delegate()
            {
                // If func throws, the exception is kept and rethrown to the caller of Result.
                try
                {
                    _result = func();
                }
                catch (Exception ex)
                {
                    _error = ex;
                }
            });
            _thread.Start();
            return this;
        }

        public TResult Result
        {
            get
            {
                // Join waits for func to finish; later reads return the same value or rethrow the
                // same exception.
                _thread.Join();                
                if (_error != null) throw _error;
                return _result;
            }
        }
    }

    public static class Task<TResult>
    {
        /// <summary>
        /// Each access returns a fresh ProcessTask, so every Task&lt;T&gt;.Factory.StartNew call
        /// gets its own thread and result.
        /// </summary>
        public static ProcessTask<TResult> Factory
        {
            get
            {
                return new ProcessTask<TResult>();
            }
        }
    }

    public class ParallelLoopState {}

    public class Parallel
    {
        public static ParallelLoopResult For<TLocal>(int fromInclusive, int toExclusive, Func<TLocal> localInit, Func<int,ParallelLoopState,TLocal,TLocal> body, Action<TLocal> localFinally)
        {
            int N = toExclusive - fromInclusive;
            // An empty or reversed range returns without calling localInit.
            if (N <= 0) return new ParallelLoopResult();
            // Example: 10 iterations on 4 processors gives stepsPerThread 2 and chunks [0,2),
            // [2,4), [4,6) and [6,10); the last chunk takes the remainder.
            Action[] tasks = new Action[Math.Min(Environment.ProcessorCount,N)];
            int stepsPerThread = N / tasks.Length;
            for (int j = 0; j < tasks.Length; j++)
            {
                int threadNum = j;
                tasks[j] =
                    delegate
                    {
                        // Each chunk has its own local value, and localFinally runs once per
                        // chunk, possibly on several threads at once.
                        TLocal localVal = localInit();
                        int start = fromInclusive + threadNum * stepsPerThread;
                        int end = (threadNum == tasks.Length - 1) ? toExclusive : start + stepsPerThread;
                        for (int i = start; i < end; i++)
                            localVal = body(i, null, localVal);
                        localFinally(localVal);
                    };
            }
            Invoke(tasks);
            return new ParallelLoopResult();
        }

        public static ParallelLoopResult For(int fromInclusive, int toExclusive, Action<int> body)
        {
            return For<int>(fromInclusive, toExclusive, 
                delegate {return 0;}, 
                delegate(int i, ParallelLoopState s, int v){body(i);return v;},
                delegate(int v){});
        }

        public static void Invoke(params Action[] actions)
        {
            // if there are no actions, return
            if (actions.Length == 0) return;
            Thread[] threads = new Thread[actions.Length];
            Exception[] errors = new Exception[actions.Length];
            // Slot 0 is left for the calling thread, so threads[0] stays null.
            int threadIdx = 1;
            for (; threadIdx < threads.Length; threadIdx++)
            {
                int threadNum = threadIdx;
                threads[threadIdx] = new Thread(delegate()
                {
                    try
                    {
                        actions[threadNum]();
                    }
                    catch (Exception ex)
                    {
                        errors[threadNum] = ex;
                    }
                });
                threads[threadIdx].Start();
            }

            Exception exception = null;

            try
            {
                // Execute the first action on this thread
                actions[0]();
            }
            finally
            {
                // Wait for all remaining threads to finish
                for (int i = 1; i < threads.Length; i++)
                {
                    try
                    {
                        threads[i].Join();
                        // If action 0 throws, its exception propagates after the joins and child
                        // errors are dropped; otherwise the child error with the highest index is
                        // rethrown.
                        if (errors[i] != null) exception = errors[i];
                    }
                    catch (Exception ex)
                    {
                        // Save the thread exception
                        exception = ex;
                    }
                }
            }

            // If a child thread threw an exception, rethrow it on the main thread
            if (exception != null)
            {
                throw exception;
            }
        }

    }
}
