/*
 * Installs a Windows message hook on the calling thread and passes each hooked message to an
 * IMessageHookHandler, which can mark the message as handled. Hook and Unhook pair the native hook
 * handle with a GCHandle on the callback delegate. The delegate calls into a WeakHookProxy, so the
 * installed hook holds only a weak reference to this object. IsHooked, HookBlocked and Enabled
 * decide when Hook or Unhook runs. The hook removes itself when it sees a window from a process
 * other than the control's.
 */
namespace App {
    using System;
    using System.Runtime;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using RenbeTra.SmartPropertyGrid;
    /// <summary>
    /// Installs a thread-local window-message hook so messages for the grid's controls can be
    /// intercepted and handed to an IMessageHookHandler before the target window sees them.
    /// </summary>
    internal class ControlMessageHook {
        /// <summary>
        /// Receives every message that passes the process check, unless a message arrives while the
        /// handler is still running.
        /// </summary>
        private IMessageHookHandler handler;
        private Control control;
        /// <summary>
        /// While true, setting IsHooked to true does not install the hook.
        /// </summary>
        private bool hookBlocked;
        /// <summary>
        /// Pins the callback delegate so the function pointer given to the native hook stays valid
        /// until Unhook frees it.
        /// </summary>
        private GCHandle hookProcHandle;
        /// <summary>
        /// Reentrancy guard: set while the handler runs, so messages sent from inside the handler
        /// are passed on unhandled.
        /// </summary>
        private bool isProcessing;
        /// <summary>
        /// Zero means not yet known; Hook fills it in from the control's window handle.
        /// </summary>
        internal int ownerProcessId;
        /// <summary>
        /// Zero means no hook is installed. Hook and Unhook test and change it only under the lock.
        /// </summary>
        protected IntPtr hookHandle = IntPtr.Zero;
        public ControlMessageHook(Control control, IMessageHookHandler handler) {
            this.control = control;
            this.handler = handler;
        }
        public void Release() {
            Unhook();
        }
        private void Hook() {
            GC.KeepAlive(this);
            // The lock and the zero check make repeated calls install at most one hook.
            lock (this) {
                if (hookHandle != IntPtr.Zero) {
                    return;
                }
                if (ownerProcessId == 0) {
                    // Reading control.Handle can create the control's window if it does not exist
                    // yet.
                    Win32Calls.GetWindowThreadProcessId(new HandleRef(control, control.Handle), out ownerProcessId);
                }
                // The proxy keeps only a weak reference to this object, so the hook alone does not
                // keep it alive.
                WeakHookProxy proxy = new WeakHookProxy(this);
                Win32Calls.HookProc hookProc = new Win32Calls.HookProc(proxy.HookCallback);
                hookProcHandle = GCHandle.Alloc(hookProc);
                // The hook of type HookType with a null module and the current thread id watches
                // only the calling thread.
                hookHandle = Win32Calls.SetWindowsHookEx(HookType, hookProc, IntPtr.Zero, Win32Calls.GetCurrentThreadId());
            }
        }

        protected virtual IntPtr ProcessHook(int code, IntPtr wParam, 
        IntPtr lParam) {
            GC.KeepAlive(this);
            // A negative code is passed straight to the next hook without reading lParam as a
            // CWPSTRUCT.
            if (code >= 0) {
                Win32Calls.CWPSTRUCT message = (Win32Calls.CWPSTRUCT)Marshal.PtrToStructure(lParam, typeof(Win32Calls.CWPSTRUCT));
                if (HandleMessage(message.hwnd, message.message, message.wParam, message.lParam)) {
                    // A handled message returns 1 and is not passed to CallNextHookEx.
                    return (IntPtr)1;
                }
            }
            return Win32Calls.CallNextHookEx(new HandleRef(this, hookHandle), code, wParam, 
            lParam);
        }

        private bool HandleMessage(IntPtr hwnd, uint message, 
        IntPtr wParam, IntPtr lParam) {
            if (!isProcessing) {
                int processId;
                Win32Calls.GetWindowThreadProcessId(new HandleRef(null, hwnd), out processId);
                // A window from another process removes the hook from inside the callback.
                if (processId != ownerProcessId) {
                    IsHooked = false;
                    return false;
                }
                try {
                    isProcessing = true;
                    // Control.FromHandle may return null for windows that are not WinForms
                    // controls; the handler receives that value as is.
                    if (handler.OnMessageHooked(Control.FromHandle(hwnd), message, wParam, 
                    lParam)) {
                        return true;
                    }
                } finally {
                    isProcessing = false;
                }
            }
            return false;
        }
        private void Unhook() {
            GC.KeepAlive(this);
            lock (this) {
                if (hookHandle != IntPtr.Zero) {
                    Win32Calls.UnhookWindowsHookEx(new HandleRef(this, hookHandle));
                    // Freed only after the native hook is removed, so the callback pointer stays
                    // valid for as long as the hook is installed.
                    hookProcHandle.Free();
                    hookHandle = IntPtr.Zero;
                }
            }
        }
        public bool HookBlocked {
            get {
                return hookBlocked;
            }
            set {
                hookBlocked = value;
                // Setting false only lifts the block; installing the hook again needs IsHooked =
                // true.
                if (value) {
                    Unhook();
                }
            }
        }
        /// <summary>False unhooks and blocks hooking (HookBlocked); true hooks again.</summary>
        public bool Enabled { set { HookBlocked = !value; IsHooked = value; } }
        /// <summary>The Windows hook type installed: 4 (WH_CALLWNDPROC) here.</summary>
        protected virtual int HookType { get { return 4; } }
        public virtual bool IsHooked {
            get {
                GC.KeepAlive(this);
                return hookHandle != IntPtr.Zero;
            }
            set {
                // True with the block set falls through to Unhook instead of hooking.
                if (value) {
                    if (!hookBlocked) {
                        Hook();
                        return;
                    }
                }
                Unhook();
            }
        }
        /// <summary>
        /// Sits between the native callback and the owner so the hook does not root the owner.
        /// </summary>
        private class WeakHookProxy {
            internal WeakReference ownerReference;
            public WeakHookProxy(ControlMessageHook owner) {
                ownerReference = new WeakReference(owner, false);
            }
            public virtual IntPtr HookCallback(int code, IntPtr wParam, 
            IntPtr lParam) {
                // If the owner has been collected, or ProcessHook throws, the callback returns
                // zero and does not call the next hook.
                IntPtr result = IntPtr.Zero;
                try {
                    ControlMessageHook owner = (ControlMessageHook)ownerReference.Target;
                    if (owner != null) {
                        result = owner.ProcessHook(code, wParam, lParam);
                    }
                } catch {
                }
                return result;
            }
        }
    }
}
