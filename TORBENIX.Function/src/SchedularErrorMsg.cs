/*
 * Declares an empty class with no members or behavior.
 */
using TORBENIX.Basics;
using System.Runtime.CompilerServices;

namespace TORBENIX.Function
{
    public class SchedularErrorMsg
    {
    }
}
