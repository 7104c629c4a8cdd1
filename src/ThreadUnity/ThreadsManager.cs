/*
 * Runs work on background threads and lets those threads hand delegates to the Unity main thread.
 * Init creates one persistent GameObject whose Update takes one queued ExecInMainThreadAction per
 * frame, in the order added, and runs it. A caller off the main thread adds an action to the
 * shared static list under a lock, then calls the action's Init, which stores the delegate and,
 * when asked to wait or when a result is needed, sleeps until the main thread marks it executed.
 * On the main thread the delegate runs at once instead. Exit aborts live threads and releases
 * waiting callers.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Threading;

namespace ThreadUnity
{
    #region Declaraciones
    /// <summary>
    /// One queued call. Each action gets one Init, so only one of the four delegate fields is set,
    /// and executed is the flag the enqueuing thread polls until ExecuteDispatch or Abort sets it.
    /// </summary>
    public class ExecInMainThreadAction
    {
        private bool executed;
        /// <summary>
        /// Holds the value of the two returning delegate kinds; stays null for the others, after an
        /// exception in safe mode, and after Abort.
        /// </summary>
        private object dispatchExecutionResult;
        private ThreadDispatchDelegate dispatchCallClean;
        private ThreadDispatchDelegateArg dispatchCallArg;
        private ThreadDispatchDelegateArgReturn dispatchCallArgReturn;
        private ThreadDispatchDelegateReturn dispatchCallReturn;
        private object dispatchArgParam;
        /// <summary>
        /// When true, ExecuteDispatch catches an exception from the delegate and logs it instead of
        /// letting it escape into Update.
        /// </summary>
        private bool safeMode;

        /// <summary>
        /// Called by the enqueuing thread after the action is already in the list, so the main
        /// thread may reach ExecuteDispatch before the delegate is set. With waitForExecution false
        /// the caller returns at once and nothing ever reads executed.
        /// </summary>
        public void Init(ThreadDispatchDelegate dispatchCall, bool waitForExecution, bool safeMode)
        {
            this.safeMode = safeMode;
            dispatchCallClean = dispatchCall;

            if (waitForExecution)
            {
                ValidateExecutionOnInit();
            }
        }

        public void Init(ThreadDispatchDelegateArg dispatchCall, object dispatchArgumentParameter, bool waitForExecution, bool safeMode)
        {
            this.safeMode = safeMode;
            dispatchCallArg = dispatchCall;
            dispatchArgParam = dispatchArgumentParameter;

            if (waitForExecution)
            {
                ValidateExecutionOnInit();
            }
        }

        /// <summary>
        /// The returning overloads always block, since the result only exists after the main thread
        /// has run the delegate.
        /// </summary>
        public object Init(ThreadDispatchDelegateArgReturn dispatchCall, object dispatchArgumentParameter, bool safeMode)
        {
            this.safeMode = safeMode;
            dispatchCallArgReturn = dispatchCall;
            dispatchArgParam = dispatchArgumentParameter;
            ValidateExecutionOnInit();

            return dispatchExecutionResult;
        }

        public object Init(ThreadDispatchDelegateReturn dispatchCall, bool safeMode)
        {
            this.safeMode = safeMode;
            dispatchCallReturn = dispatchCall;
            ValidateExecutionOnInit();

            return dispatchExecutionResult;
        }

        /// <summary>
        /// Polls every 5 ms and returns only once executed is true, so if Update never dequeues
        /// this action the caller stays blocked until Abort.
        /// </summary>
        private void ValidateExecutionOnInit()
        {
            while (!executed)
                Thread.Sleep(5);
        }

        public void ExecuteDispatch()
        {
            // The call is in the list before its Init has set it; wait for it rather than run nothing.
            while (dispatchCallClean == null && dispatchCallArg == null && dispatchCallArgReturn == null && dispatchCallReturn == null) Thread.Sleep(0);
            // Only the first non-null delegate runs. The safe branch logs through
            // ExecInMainThread, which is on the main thread here and so runs the log at once.
            if (safeMode)
            {
                try
                {
                    if (dispatchCallClean != null)
                    {
                        dispatchCallClean();
                    }
                    else if (dispatchCallArg != null)
                    {
                        dispatchCallArg(dispatchArgParam);
                    }
                    else if (dispatchCallArgReturn != null)
                    {
                        dispatchExecutionResult = dispatchCallArgReturn(dispatchArgParam);
                    }
                    else if (dispatchCallReturn != null)
                    {
                        dispatchExecutionResult = dispatchCallReturn();
                    }
                }
                catch (System.Exception err)
                {
                    ThreadsManager.ExecInMainThread(delegate ()
                    {
                        Debug.Log(err.Message + err.StackTrace);
                    }, false, false);
                }

            }
            else
            {
                if (dispatchCallClean != null)
                {
                    dispatchCallClean();
                }
                else if (dispatchCallArg != null)
                {
                    dispatchCallArg(dispatchArgParam);
                }
                else if (dispatchCallArgReturn != null)
                {
                    dispatchExecutionResult = dispatchCallArgReturn(dispatchArgParam);
                }
                else if (dispatchCallReturn != null)
                {
                    dispatchExecutionResult = dispatchCallReturn();
                }
            }

            // Set last, after any result has been stored, which releases the caller polling in
            // ValidateExecutionOnInit.
            executed = true;
        }

        /// <summary>
        /// Releases a waiting caller without running the delegate; the returning Init overloads
        /// then return null.
        /// </summary>
        public void Abort()
        {
            dispatchExecutionResult = null;
            executed = true;
        }
    }
    #endregion

    public class ThreadsManager : MonoBehaviour
    {
        /// <summary>
        /// The single component created by Init; used only to avoid creating a second GameObject.
        /// </summary>
        private static ThreadsManager Instance;

        /// <summary>
        /// Shared FIFO of pending main-thread calls. The adds in ExecInMainThread, the removal in
        /// Update and the clear in Exit lock the list itself.
        /// </summary>
        static List<ExecInMainThreadAction> executeListActions = new List<ExecInMainThreadAction>();
        /// <summary>
        /// Every thread started through StartThread, kept so Exit can abort them; entries are not
        /// removed when a thread ends, only when the list is cleared.
        /// </summary>
        static List<Thread> startedThreads = new List<Thread>();
        /// <summary>
        /// Makes Init do its setup once; Exit does not reset it.
        /// </summary>
        static bool alreadyInit;
        /// <summary>
        /// Update dispatches only while true; Exit sets it false for its own duration.
        /// </summary>
        static bool running = true;

        /// <summary>
        /// Stops work in order: Update stops dispatching, live threads are aborted, every queued
        /// action is aborted so any thread still waiting in ValidateExecutionOnInit returns, and
        /// then dispatching is switched back on.
        /// </summary>
        public static void Exit()
        {
            running = false;

            foreach (Thread thread in startedThreads)
            {
                // Only a thread still running is aborted; one that has ended has nothing to stop.
                if (thread.IsAlive)
                    thread.Abort();
            }
            startedThreads.Clear();

            lock (executeListActions)
            {
                foreach (ExecInMainThreadAction action in executeListActions)
                {
                    action.Abort();
                }
                executeListActions.Clear();
            }

            running = true;
        }

        void OnApplicationQuit()
        {
            Exit();
        }

        /// <summary>
        /// Runs at most one queued call per frame, so with three actions queued the last runs two
        /// frames after the first. The action is removed under the lock but run outside it, so
        /// background threads can keep adding while it runs.
        /// </summary>
        void Update()
        {
            if (running)
            {
                if (executeListActions.Count > 0)
                {
                    ExecInMainThreadAction action = null;

                    lock (executeListActions)
                    {
                        action = executeListActions[0];
                        executeListActions.RemoveAt(0);
                    }

                    if (action != null)
                    {
                        action.ExecuteDispatch();
                    }
                }
            }
        }

        /// <summary>
        /// Called at the start of every public entry point and does nothing after the first call.
        /// The first calling thread is named "main" if unnamed, and later calls test that name to
        /// choose between running a delegate directly and queueing it, so the first call must come
        /// from Unity's main thread for that test to hold.
        /// </summary>
        public static void Init()
        {
            if (!alreadyInit)
            {
                startedThreads.Clear();
                executeListActions.Clear();

                alreadyInit = true;
                if (Thread.CurrentThread.Name == null)
                    Thread.CurrentThread.Name = "main";
                if (Instance == null)
                {
                    GameObject GO = new GameObject();
                    GO.name = "ThreadsManager";
                    Instance = GO.AddComponent<ThreadsManager>();
                    // Kept across scene loads so queued calls are still dispatched after a scene
                    // change.
                    DontDestroyOnLoad(GO);
                }
            }
        }

        /// <summary>
        /// Priority defaults to Normal. Safe mode wraps the target so an exception is logged instead
        /// of escaping the thread.
        /// </summary>
        public static Thread StartThread(ThreadStart targetMethod, ThreadPriority priority = ThreadPriority.Normal, bool safeMode = false)
        {
            Init();
            Thread thread = null;

            // In safe mode the target is wrapped in a closure that logs the exception with
            // LogError and lets the thread end normally; otherwise an exception leaves the thread
            // uncaught.
            if (safeMode)
            {
                thread = new Thread(delegate ()
                {
                    try
                    {
                        targetMethod();
                    }
                    catch (System.Exception err)
                    {
                        Debug.LogError(err.Message + err.StackTrace + "\n\n");
                    }
                });
            }
            else
            {
                thread = new Thread(targetMethod);
            }

            thread.Priority = priority;
            thread.Start();
            // Added after Start; Exit aborts it only if it is still alive by then.
            startedThreads.Add(thread);

            return thread;
        }

        /// <summary>
        /// Same as the overload above, but threadParameter is passed through Thread.Start to the
        /// target, wrapped or not.
        /// </summary>
        public static Thread StartThread(ParameterizedThreadStart targetMethod, object threadParameter, ThreadPriority priority = ThreadPriority.Normal, bool safeMode = false)
        {
            Init();
            Thread thread = null;

            if (safeMode)
            {
                thread = new Thread(delegate (object parameter)
                {
                    try
                    {
                        targetMethod(parameter);
                    }
                    catch (System.Exception err)
                    {
                        Debug.LogError(err.Message + err.StackTrace + "\n\n");
                    }
                });
            }
            else
            {
                thread = new Thread(targetMethod);
            }

            thread.Priority = priority;
            thread.Start(threadParameter);
            startedThreads.Add(thread);

            return thread;
        }

        /// <summary>
        /// From the main thread the delegate runs synchronously whatever waitForExecution says;
        /// from any other thread it is queued and, by default, the caller blocks until Update has
        /// run it. Safe mode on the main thread logs through a recursive call that also runs at
        /// once.
        /// </summary>
        public static void ExecInMainThread(ThreadDispatchDelegate dispatchCall, bool waitForExecution = true, bool safeMode = false)
        {
            Init();

            if (Thread.CurrentThread.Name == "main")
            {
                if (safeMode)
                {
                    try
                    {
                        dispatchCall();
                    }
                    catch (System.Exception err)
                    {
                        ExecInMainThread(delegate ()
                        {
                            Debug.Log(err.Message + err.StackTrace);
                        }, false, false);
                    }
                }
                else
                {
                    dispatchCall();
                }
            }
            else
            {
                ExecInMainThreadAction action = new ExecInMainThreadAction();

                lock (executeListActions)
                {
                    // Added before Init, because a waiting Init never returns unless the action is
                    // already where Update can dispatch it; ExecuteDispatch in turn waits for the
                    // delegate that Init sets.
                    executeListActions.Add(action);
                }

                action.Init(dispatchCall, waitForExecution, safeMode);
            }
        }

        /// <summary>
        /// Argument variant of the above; dispatchArgumentParameter is stored in the action and
        /// passed when the main thread runs it.
        /// </summary>
        public static void ExecInMainThread(ThreadDispatchDelegateArg dispatchCall,  object dispatchArgumentParameter, bool waitForExecution = true, bool safeMode = false)
        {
            Init();

            if (Thread.CurrentThread.Name == "main")
            {
                if (safeMode)
                {
                    try
                    {
                        dispatchCall(dispatchArgumentParameter);
                    }
                    catch (System.Exception err)
                    {
                        ExecInMainThread(delegate ()
                        {
                            Debug.Log(err.Message + err.StackTrace);
                        }, false, false);
                    }
                }
                else
                {
                    dispatchCall(dispatchArgumentParameter);
                }
            }
            else
            {
                ExecInMainThreadAction action = new ExecInMainThreadAction();

                lock (executeListActions)
                {
                    executeListActions.Add(action);
                }

                action.Init(dispatchCall, dispatchArgumentParameter, waitForExecution, safeMode);
            }
        }

        /// <summary>
        /// Always synchronous for the caller: on the main thread it returns the delegate's value
        /// directly, elsewhere it blocks until Update has run it. In safe mode an exception yields
        /// null, so null cannot tell a failed call from a null result.
        /// </summary>
        public static object ExecInMainThreadReturn(ThreadDispatchDelegateReturn dispatchCall, bool safeMode = false)
        {
            Init();

            if (Thread.CurrentThread.Name == "main")
            {
                if (safeMode)
                {
                    try
                    {
                        return dispatchCall();
                    }
                    catch (System.Exception err)
                    {
                        ExecInMainThread(delegate ()
                        {
                            Debug.Log(err.Message + err.StackTrace);
                        }, false, false);
                    }

                    return null;
                }
                else
                {
                    return dispatchCall();
                }
            }
            else
            {
                ExecInMainThreadAction action = new ExecInMainThreadAction();

                lock (executeListActions)
                {
                    executeListActions.Add(action);
                }

                return action.Init(dispatchCall, safeMode);
            }
        }

        /// <summary>
        /// Returning variant with an argument; same blocking and null-on-exception rules as the
        /// overload above.
        /// </summary>
        public static object ExecInMainThreadReturn(ThreadDispatchDelegateArgReturn dispatchCall, object dispatchArgumentParameter, bool safeMode = false)
        {
            Init();

            if (Thread.CurrentThread.Name == "main")
            {
                if (safeMode)
                {
                    try
                    {
                        return dispatchCall(dispatchArgumentParameter);
                    }
                    catch (System.Exception err)
                    {
                        ExecInMainThread(delegate ()
                        {
                            Debug.Log(err.Message + err.StackTrace);
                        }, false, false);
                    }

                    return null;
                }
                else
                {
                    return dispatchCall(dispatchArgumentParameter);
                }
            }
            else
            {
                ExecInMainThreadAction action = new ExecInMainThreadAction();

                lock (executeListActions)
                {
                    executeListActions.Add(action);
                }

                return action.Init(dispatchCall, dispatchArgumentParameter, safeMode);
            }
        }
    }
}
