// Stand-in for Unity's Android bridge: AndroidJavaClass calls go by reflection to a handler registered (stub-only) under the Java class name.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine {
    public sealed class AndroidJavaException : Exception {
        public AndroidJavaException(string message) : base(message) {
        }
    }

    public class AndroidJavaObject : IDisposable {
        internal string className;
        internal object handler;

        internal AndroidJavaObject() {
        }

        public void CallStatic(string methodName, params object[] args) {
            Invoke(methodName, args);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) {
            object result = Invoke(methodName, args);
            if (result == null) return default(ReturnType);
            if (result is ReturnType) return (ReturnType)result;
            return (ReturnType)Convert.ChangeType(result, typeof(ReturnType));
        }

        // A public instance method of the handler with that name; its exceptions reach the caller as they are.
        object Invoke(string methodName, object[] args) {
            try {
                return handler.GetType().InvokeMember(methodName, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                    Type.DefaultBinder, handler, args ?? new object[0]);
            } catch (MissingMethodException) {
                throw new AndroidJavaException("java.lang.NoSuchMethodError: no static method " + methodName + " in class " + className);
            } catch (TargetInvocationException e) {
                ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                throw;
            }
        }

        public void Dispose() {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject {
        static Dictionary<string, object> handlers = new Dictionary<string, object>();

        static AndroidJavaClass() {
            AndroidStandIns.RegisterAll();
        }

        // Stub-only: the object that plays the Java class of that name.
        public static void Register(string className, object handler) {
            lock (handlers) handlers[className] = handler;
        }

        public AndroidJavaClass(string className) {
            this.className = className;
            lock (handlers) {
                if (!handlers.TryGetValue(className, out handler)) {
                    throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
                }
            }
        }
    }
}
