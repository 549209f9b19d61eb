/*
 * Event arguments that carry one typed, settable Value and a separate int Return, which starts at
 * 0 and which any handler may set.
 */
using System;

namespace TORBENIX.Basics {
    public class GenericEventArgs<T> : EventArgs {
        private T _value;
        [System.Diagnostics.DebuggerStepThrough]
        public GenericEventArgs(T value) {
            _value = value;
        }
        public T Value {
            get { return _value; }
            set { _value = value; }
        }

        private int _return;
        public int Return
        {
            get { return _return; }
            set { _return = value; }
        }
    }
}
