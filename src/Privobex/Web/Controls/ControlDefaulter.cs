using System;
using System.Collections.Generic;
using System.Web.UI;

namespace Privobex.Web.Controls
{
    /// <summary>
    /// Sets default properties on controls.
    /// </summary>
    [UndisclosedAttribute]
    public static class ControlDefaulter
    {
        #region Fields
        private static Dictionary<Type, Delegate> initDelegates = new Dictionary<Type, Delegate>();
        private static readonly object UpdateLock = new object();
        #endregion

        #region Public Methods
        /// <summary>
        /// You should call this somewhere when a control you are managing is created.
        /// </summary>
        /// <param name="control">Control to initialize.</param>
        public static void InitializeControl(Control control)
        {
            if(control == null)
                throw new ArgumentNullException("control");

            // Takes one snapshot of the dictionary so a concurrent SetDefaultProperties does not
            // affect this walk.
            Dictionary<Type, Delegate> delegates = initDelegates;

            Delegate toCallDelegate;
            Type controlType = control.GetType();

            Stack<Delegate> delegateStack = null;

            // Collects delegates from the most derived type up to, but not including, object;
            // popping from the stack then applies base types first so more specific defaults win.
            for(; controlType != typeof(object) && controlType != null; controlType = controlType.BaseType)
            {
                if(delegates.TryGetValue(controlType, out toCallDelegate))
                {
                    if(delegateStack == null)
                        delegateStack = new Stack<Delegate>();

                    delegateStack.Push(toCallDelegate);
                }
            }

            // Most controls have no defaults, so the stack is created lazily and nothing is
            // allocated in that case.
            if (delegateStack == null)
                return;

            var parameters = new object[1] { control };

            do
            {
                delegateStack.Pop().DynamicInvoke(parameters);
            } while(delegateStack.Count > 0);
        }
        /// <summary>
        /// Allows you to set properties on a custom content control that are defined by default
        /// for a Control Tag.
        /// </summary>
        /// <typeparam name="TControl">Type of control to set properties. Must be a control.</typeparam>
        /// <param name="setProperties">Delegate which sets properties.</param>
        public static void SetDefaultProperties<TControl>(Action<TControl> setProperties)
            where TControl : Control
        {
            if(setProperties == null)
                throw new ArgumentNullException("setProperties");

            lock (UpdateLock)
                initDelegates = new Dictionary<Type, Delegate>(initDelegates)
                                    {
                                        [typeof (TControl)] = setProperties
                                    };
        }
        #endregion
    }
}
