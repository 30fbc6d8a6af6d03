/*
 * Wraps a native pointer in a HandleRef; getCPtr gives a zero pointer for a null wrapper, and the
 * protected constructor creates an empty handle.
 */
using System;
using System.Runtime.InteropServices;

namespace mixpanel.detail {
    public class SWIGTYPE_p_Value {
        private HandleRef swigCPtr;

        internal SWIGTYPE_p_Value(IntPtr cPtr, bool futureUse) {
            swigCPtr = new HandleRef(this, cPtr);
        }

        protected SWIGTYPE_p_Value() {
            swigCPtr = new HandleRef(null, IntPtr.Zero);
        }

        internal static HandleRef getCPtr(SWIGTYPE_p_Value obj) {
            return obj == null ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
        }
    }
}
