using System;
using System.Reflection;
using System.Threading.Tasks;

namespace Privobex.Agents
{
    /// <summary>
    /// Runs a method on another machine; arguments and result are serialized across.
    /// </summary>
    public interface IRemoteMethodExecuter
    {
        /// <summary>
        /// The instance is null for a static method; it is serialized along with the arguments.
        /// </summary>
        Task<object> InvokeMethodAsync(MethodBase method, object instance, object[] parameters);
    }

    /// <summary>
    /// Typed calls through an <see cref="IRemoteMethodExecuter"/>: the delegate names the method,
    /// its target (if any) travels as the instance.
    /// </summary>
    public static partial class RemoteMethodExecuter
    {
        /// <summary>
        /// A delegate bound to an object sends that object as the instance; a static method sends
        /// null.
        /// </summary>
        public static Task InvokeActionAsync(this IRemoteMethodExecuter executer, Action action) => InvokeMethodAsync(executer, action, new object[0]);
        public static Task InvokeActionAsync<T1>(this IRemoteMethodExecuter executer, Action<T1> action, T1 arg1) => InvokeMethodAsync(executer, action, new object[] { arg1 });
        public static Task InvokeActionAsync<T1, T2>(this IRemoteMethodExecuter executer, Action<T1, T2> action, T1 arg1, T2 arg2) => InvokeMethodAsync(executer, action, new object[] { arg1, arg2 });
        public static Task InvokeActionAsync<T1, T2, T3>(this IRemoteMethodExecuter executer, Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3) => InvokeMethodAsync(executer, action, new object[] { arg1, arg2, arg3 });

        /// <summary>
        /// The cast throws if the remote result has another type, and a null result throws for a
        /// value-type TResult.
        /// </summary>
        public static async Task<TResult> InvokeFuncAsync<TResult>(this IRemoteMethodExecuter executer, Func<TResult> func) => (TResult)await InvokeMethodAsync(executer, func, new object[0]).ConfigureAwait(false);
        public static async Task<TResult> InvokeFuncAsync<T1, TResult>(this IRemoteMethodExecuter executer, Func<T1, TResult> func, T1 arg1) => (TResult)await InvokeMethodAsync(executer, func, new object[] { arg1 }).ConfigureAwait(false);
        public static async Task<TResult> InvokeFuncAsync<T1, T2, TResult>(this IRemoteMethodExecuter executer, Func<T1, T2, TResult> func, T1 arg1, T2 arg2) => (TResult)await InvokeMethodAsync(executer, func, new object[] { arg1, arg2 }).ConfigureAwait(false);
        public static async Task<TResult> InvokeFuncAsync<T1, T2, T3, TResult>(this IRemoteMethodExecuter executer, Func<T1, T2, T3, TResult> func, T1 arg1, T2 arg2, T3 arg3) => (TResult)await InvokeMethodAsync(executer, func, new object[] { arg1, arg2, arg3 }).ConfigureAwait(false);

        /// <summary>
        /// A null parameter array is sent as an empty one.
        /// </summary>
        public static Task<object> InvokeMethodAsync(this IRemoteMethodExecuter executer, Delegate method, object[] parameters)
        {
            if (executer == null)
                throw new ArgumentNullException(nameof(executer));
            if (method == null)
                throw new ArgumentNullException(nameof(method));

            return executer.InvokeMethodAsync(method.Method, method.Target, parameters ?? new object[0]);
        }
    }
}
