using System;
using System.Linq;

namespace System {
    /// <summary>
    /// An Attribute used to annotate static methods that will be called from native code.
    ///
    /// When using IL->C++ translation like on iOS, this is used to generate the appropriate
    /// wrapper code on the native side.
    /// </summary>
    public sealed class MonoPInvokeCallbackAttribute : Attribute {
        /// <summary>
        /// The type argument is taken but never stored by this class.
        /// </summary>
        public MonoPInvokeCallbackAttribute( System.Type type ) {
        }
    }
}
