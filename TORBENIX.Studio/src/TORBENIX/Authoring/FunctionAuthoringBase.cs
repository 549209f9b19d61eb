/*
 * Declares the authoring base class, which adds nothing to FunctionBase, and enums for writer back
 * ends, writer operations, button neighbours and disc size options.
 */
using System.Reflection;
using TORBENIX.Function;

namespace TORBENIX.Authoring
{
  [Obfuscation(Exclude=true, ApplyToMembers=true)]
  public class FunctionAuthoringBase : FunctionBase
  {
  }
}
namespace TORBENIX.Authoring.WriterInterface
{
  public enum WriterInterfaces
  {
    Point,
    ImgBurn
  }
  public enum WriterFunction
  {
    WriteImage,
    WriteVideoTs,
    WriteBdmv,
    CreateVideoTsImage,
    CreateBdmvImage,
    QuickErase,
    FullErase
  }
}
namespace TORBENIX.Authoring
{
  public enum ButtonAdjacent
  {
    Top,
    Buttom,
    Left,
    Right
  }
  public enum DiskExportOption
  {
    /// <summary>
    /// Nonzero values rise from single DVD layer to undefined BD size, so a larger option always
    /// has a greater number.
    /// </summary>
    DISABLE = 0,
    SINGLE_DVD_LAYER = 4290,
    DOUBLE_DVD_LAYER = 7900,
    UNDEFINED_DVD_SIZE = 19999,
    SINGLE_BD_LAYER = 23000,
    DOUBLE_BD_LAYER = 46100,
    UNDEFINED_BD_SIZE = 100000
  }
}
