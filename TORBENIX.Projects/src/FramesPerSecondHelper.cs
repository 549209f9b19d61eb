/*
 * Maps a frame rate code to FramesPerSecond: codes 0x10 through 0x80 in steps of 0x10 give 23.976,
 * 24, 25, 29.97, 30, 50, 59.94 and 60 fps, and any other value gives Unknown.
 */
using TORBENIX.Basics;

namespace TORBENIX.Projects
{
  public class FramesPerSecondHelper
  {
    #region Static methods

		public static FramesPerSecond Parse(int value)
		{
			switch (value)
			{
				case 0x10:
          return FramesPerSecond.FPS_23_976;
				case 0x20:
          return FramesPerSecond.FPS_24;
				case 0x30:
          return FramesPerSecond.FPS_25;
				case 0x40:
          return FramesPerSecond.FPS_29_97;
				case 0x50:
          return FramesPerSecond.FPS_30;
				case 0x60:
          return FramesPerSecond.FPS_50;
				case 0x70:
          return FramesPerSecond.FPS_59_94;
				case 0x80:
          return FramesPerSecond.FPS_60;
			}
			return FramesPerSecond.Unknown;
		}
    #endregion Static methods
  }
}
