/*
 * Four delegate shapes for dispatched work, with or without an object argument and result.
 */
namespace ThreadUnity
{
    public delegate void ThreadDispatchDelegate();
    public delegate void ThreadDispatchDelegateArg(object arg);
    public delegate object ThreadDispatchDelegateArgReturn(object arg);
    public delegate object ThreadDispatchDelegateReturn();
}
