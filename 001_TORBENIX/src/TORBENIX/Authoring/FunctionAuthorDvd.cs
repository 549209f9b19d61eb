using System.Reflection;

namespace TORBENIX.Authoring
{
  /// <summary>
  /// Declares no members; everything is inherited from FunctionAuthoringBase.
  /// </summary>
  [Obfuscation(Exclude=true, ApplyToMembers=true)]
  public class FunctionAuthorDvd : FunctionAuthoringBase
  {
  }
}
