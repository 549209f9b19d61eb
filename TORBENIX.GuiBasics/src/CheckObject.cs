/*
 * Declares a holder for an object reference and an input string, whose constructor throws
 * ApplicationException on every call, so no instance can be built.
 */
using System;
using System.Runtime.CompilerServices;

namespace TORBENIX.GuiBasics
{
    public class CheckObject
    {
        public object refObject;
        public string input;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CheckObject()
        {
            throw new ApplicationException();
        }
    }
}
