// Stand-in for the obfuscator runtime PvLogiciels.dotNetProtector.Runtime: the attribute only marks code for the
// obfuscator and the white-box call only reports an executed method to it; here both do nothing.
using System;

namespace PvLogiciels.dotNetProtector.Runtime
{
  [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
  public sealed class DotNetProtectorAttribute : Attribute
  {
    public const int DNP_CODE_CONTROL_FLOW = 1;

    public DotNetProtectorAttribute(int options)
    {
      Options = options;
    }

    public int Options { get; private set; }
  }

  public static class WhiteBoxProtection
  {
    public static void ExecutedMethod(int methodId)
    {
    }
  }
}
