using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using BriviNo.MAP.MAP_Module;
using System.Collections.Generic;

namespace BriviNo.Extensions
{
    /// <summary>
    /// Extensions for <see cref="Control"/>.
    /// </summary>
    [DesignerCategory( "Code" )]
    public static class _Control
    {
        #region SafeInvoke

        /// <summary>
        /// Updates a <see cref="Control"/> to avoid balking when <see cref="Control.InvokeRequired"/> is true.
        /// </summary>
        /// <param name="uiElement">The <see cref="Control"/> element that is typically changed on the UI thread.</param>
        /// <param name="updater">An <see cref="Action"/> delegate to execute synchronously or asynchronously.</param>
        /// <param name="forceSynchronous">true if SafeInvoke should execute synchronously; false if it should execute asynchronously</param>
        /// <param name="checkHandleCreated">False will allow to change values before a control is shown (handle created). It can break windows on some version of Windows.</param>
        public static void SafeInvoke(this Control uiElement, Action updater, bool forceSynchronous = true, bool checkHandleCreated = true)
        {
            // Checked before InvokeRequired, which would otherwise throw NullReferenceException.
            if (uiElement == null)
                throw new ArgumentNullException(nameof(uiElement));

            if (uiElement.InvokeRequired)
            {
                // Invoke blocks the calling thread until the UI thread has run the updater. If the
                // UI thread is waiting on this thread, neither continues.
                if (forceSynchronous) {
                    Exception tmpException = null;
                    // The updater runs on the UI thread. The captured exception variable is how a
                    // failure there is reported back to this thread.
                    uiElement.Invoke(new Action(() => { uiElement.RunUpdater(updater, checkHandleCreated, out tmpException); }));

                    // After the uiElement.Invoke lambda closes, any exceptions thrown inside the lambda closure are available
                    // to this method to re-throw on the expected thread.
                    if (tmpException != null)
                        throw new InvalidOperationException("SafeInvoke", tmpException);
                }
                else {
                    // Fire and forget. The caller gets no exception, and failures go through
                    // InvokeUpdater instead.
                    uiElement.BeginInvoke(new Action(() => { uiElement.InvokeUpdater(updater, checkHandleCreated); }));
                }
            }
            else
                uiElement.RunUpdater(updater, checkHandleCreated);
        }

        /// <summary>
        /// Updates a <see cref="Control"/> to avoid balking when <see cref="Control.InvokeRequired"/> is true.
        /// </summary>
        /// <param name="uiElement">The <see cref="Control"/> element that is typically changed on the UI thread.</param>
        /// <param name="updater">The function delegate to execute synchronously.</param>
        public static T SafeInvoke<T>(this Control uiElement, Func<T> updater)
        {
            // If the updater is skipped because the handle is not created, the caller gets
            // default(T).
            T retval = default(T);

            uiElement.SafeInvoke
            (
                () => { retval = updater.Invoke(); },
                forceSynchronous: true,
                checkHandleCreated: true
            );

            return retval;
        }

        public class SafeInvokeTimeoutException : TimeoutException
        {
            public SafeInvokeTimeoutException()
            {
            }
        }

        internal static void RunUpdater(this Control uiElement, Action updater, bool checkHandleCreated)
        {
            // Determine if the uiElement should be checked for being created. If so, check it
            // and simple return if it's not created. The mechanism by which BeginInvoke or
            // Invoke is to be run is unknown, but it will error if handle has not yet been created.
            if (checkHandleCreated && !uiElement.IsHandleCreated) return;
            // Checked after the handle check, so a disposed control with checkHandleCreated set
            // returns silently, because a disposed control has no handle.
            if (uiElement.IsDisposed)
                throw new ObjectDisposedException("Control is already disposed.");

            updater();
        }

        public static void SafeInvokeTimeout(this Control uiElement, Action updater, int _TimeoutMS = 1000)
        {
            if (uiElement == null)
                throw new ArgumentNullException(nameof(uiElement));

            if (uiElement.InvokeRequired)
            {
                Exception tmpException = null;
                // BeginInvoke plus a wait is used instead of Invoke so the wait can be bounded.
                var result = uiElement.BeginInvoke(new MethodInvoker(() => { uiElement.RunUpdater(updater, checkHandleCreated: true, _UpdaterException: out tmpException); }));
                // After a timeout the updater is still queued and may run later, after the caller
                // has already received the exception.
                if (!result.AsyncWaitHandle.WaitOne(_TimeoutMS))
                    throw new SafeInvokeTimeoutException();

                if (tmpException != null)
                    throw new InvalidOperationException("SafeInvokeTimeout", tmpException);
            }
            else
                uiElement.RunUpdater(updater, checkHandleCreated: true);
        }
        public static void SafeBeginInvoke(this Control uiElement, Action updater)
        {
            if (uiElement == null)
                throw new ArgumentNullException(nameof(uiElement));

            if (uiElement.InvokeRequired)
                uiElement.BeginInvoke(new MethodInvoker(() => { uiElement.InvokeUpdater(updater, checkHandleCreated: true); }));
            else
                uiElement.RunUpdater(updater, checkHandleCreated: true);
        }

        /// <summary>
        /// Updates a <see cref="Control"/> to avoid balking when <see cref="Control.InvokeRequired"/> is true.
        /// </summary>
        /// <param name="uiElement">The <see cref="Control"/> element that is typically changed on the UI thread.</param>
        /// <param name="updater">The function delegate to execute synchronously.</param>
        public static T SafeInvokeTimeout<T>(this Control uiElement, Func<T> updater, int _TimeoutMS = 1000)
        {
            // On a timeout nothing is returned. On a skipped updater the result is default(T).
            T retval = default(T);

            uiElement.SafeInvokeTimeout
            (
                () => { retval = updater.Invoke(); },
                _TimeoutMS
            );

            return retval;
        }

        internal static void RunUpdater(this Control uiElement, Action updater, bool checkHandleCreated, out Exception _UpdaterException)
        {
            _UpdaterException = null;
            try { RunUpdater( uiElement, updater, checkHandleCreated ); }
            catch( Exception E ) { _UpdaterException = E; }
        }

        internal static void InvokeUpdater(this Control uiElement, Action updater, bool checkHandleCreated)
        {
            // Exceptions from the updater are passed to the module context when one exists, which
            // logs them and closes the main form. Without a context they are rethrown on the UI
            // thread.
            RunUpdater(uiElement, updater, checkHandleCreated, out var exc);
            if (exc != null)
            {
                var ctx = ModuleContext.GetIModuleContext();
                if (ctx != null)
                {
                    ctx.LogException("unhandled exception in InvokeUpdater", exc);
                    ctx.SafeCloseMainForm();
                    return;
                }
                throw new InvalidOperationException("unhandled exception in InvokeUpdater", exc);
            }
        }



        #endregion

        // GetControlsOfType extensions:
        public static IEnumerable<T> GetControlsOfType<T>(this Control _this)
            where T : class
        {
            // Depth-first with the control itself first, so a control of type T is yielded before
            // its descendants.
            if( _this is T c )
                yield return c;

            // The recursion depth follows the nesting of the control tree, and each level adds a
            // nested iterator.
            foreach( Control child in _this.Controls )
                foreach( T grandChild in child.GetControlsOfType<T>() )
                    yield return grandChild;
        }

        public static void SetDoubleBuferred(this Control control, bool _DoubleBuffered)
        {
            // DoubleBuffered is protected on Control, so reflection is the only way to set it from
            // outside. If the property is not found, the call does nothing.
            typeof(Control).GetProperty("DoubleBuffered", BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(control, _DoubleBuffered);
        }
    }
}
