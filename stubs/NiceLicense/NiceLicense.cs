// Stand-in for the licence library Protector.Runtime.NiceLicense. No licence can be verified here:
// IsVerified is always false, so the program stays in its demo state.
namespace Protector.Runtime
{
  public static class NiceLicense
  {
    public static bool IsVerified
    {
      get { return false; }
    }
  }
}
