using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace TORBENIX.Projects.DiskMenus.Utilities { }

namespace TORBENIX.Projects.DiskMenus
{
  /// <summary>
  /// A menu of the disc: its buttons (actions) that link to recordings or other menus, its
  /// background and its embedded sub menus.
  /// </summary>
  public class DiskMenu
  {
    /// <summary>Estimated size of one menu on a DVD and on a Blu-ray, in bytes.</summary>
    public const long DVD_MENU_SIZE = 2L * 1024 * 1024;
    public const long BD_MENU_SIZE = 8L * 1024 * 1024;

    public DiskMenu()
    {
      Actions = new MenuActionList();
      SubMenus = new MenuList();
      MenuActionScreenshots = new List<MenuActionScreenshot>();
      MenuName = "Menu";
    }

    public string MenuName { get; set; }
    public string CurrentMenu { get; set; }
    public string MenuButtonBackground { get; set; }
    public MenuActionList Actions { get; set; }
    public MenuList SubMenus { get; set; }
    public List<MenuActionScreenshot> MenuActionScreenshots { get; set; }

    [XmlIgnore]
    public DiskMenu RootMenu { get; set; }

    /// <summary>The top menu this menu belongs to.</summary>
    public DiskMenu GetActualRootMenu()
    {
      DiskMenu menu = this;
      while (menu.RootMenu != null && menu.RootMenu != menu)
        menu = menu.RootMenu;
      return menu;
    }

    /// <summary>Links the embedded menus back to this menu.</summary>
    public void InitEmbeddedMenus()
    {
      if (SubMenus == null)
        SubMenus = new MenuList();
      foreach (DiskMenu sub in SubMenus)
      {
        sub.RootMenu = this;
        sub.InitEmbeddedMenus();
      }
    }

    /// <summary>This menu with its own sub menus, then those of every sub menu.</summary>
    public IEnumerable<MenuList> GetAllMenus()
    {
      MenuList own = new MenuList { this };
      yield return own;
      if (SubMenus == null)
        yield break;
      foreach (DiskMenu sub in SubMenus)
        foreach (MenuList list in sub.GetAllMenus())
          yield return list;
    }

    /// <summary>
    /// Moves the file (button screenshot) of the action bound to the track at index along with
    /// the track, by swapping the track indices of the two actions concerned.
    /// </summary>
    public void MoveObjectFile(int index, Project.MoveDirection direction)
    {
      int other = direction == Project.MoveDirection.UP ? index - 1 : index + 1;
      foreach (MenuAction action in Actions)
      {
        if (action.TrackIndex == index)
          action.TrackIndex = other;
        else if (action.TrackIndex == other)
          action.TrackIndex = index;
      }
    }
  }

  /// <summary>
  /// The buttons of a menu.
  /// </summary>
  public class MenuActionList : List<MenuAction>
  {
    /// <summary>
    /// Removes the deletable actions bound to the track at index. False when an action bound to
    /// it can't be deleted, so the link would be left pointing at another track.
    /// </summary>
    public bool TryRemoveActionForVideoTrack(int index)
    {
      List<MenuAction> bound = this.Where(a => a.TrackIndex == index).ToList();
      if (bound.Any(a => !a.IsDeletable))
        return false;
      foreach (MenuAction action in bound)
        Remove(action);
      return true;
    }

    public bool TryRemoveActionForVideoTrack(VideoTrack track)
    {
      if (ProjectManager.Current == null || ProjectManager.Current.VideoTracks == null)
        return false;
      int index = ProjectManager.Current.VideoTracks.IndexOf(track);
      return index >= 0 && TryRemoveActionForVideoTrack(index);
    }
  }

  /// <summary>
  /// A button of a menu: it plays a recording (TrackIndex) or opens a menu (MenuIndex); -1 is none.
  /// </summary>
  public class MenuAction
  {
    public MenuAction()
    {
      TrackIndex = -1;
      MenuIndex = -1;
      IsDeletable = true;
    }

    public string Name { get; set; }
    public bool IsDeletable { get; set; }
    public int TrackIndex { get; set; }
    public int MenuIndex { get; set; }

    public VideoTrack GetTrackFromSet()
    {
      Project project = ProjectManager.Current;
      if (project == null || project.VideoTracks == null || TrackIndex < 0 || TrackIndex >= project.VideoTracks.Count)
        return null;
      return project.VideoTracks[TrackIndex];
    }
  }

  public class MenuActionScreenshot
  {
    public string FileName { get; set; }
  }

  /// <summary>
  /// Menus of a project.
  /// </summary>
  public class MenuList : List<DiskMenu>
  {
    public MenuList()
    {
    }

    public long DVDSize()
    {
      return this.Sum(m => DiskMenu.DVD_MENU_SIZE + BackgroundSize(m));
    }

    public long BDSize()
    {
      return this.Sum(m => DiskMenu.BD_MENU_SIZE + BackgroundSize(m));
    }

    private static long BackgroundSize(DiskMenu menu)
    {
      return !string.IsNullOrEmpty(menu.MenuButtonBackground) && File.Exists(menu.MenuButtonBackground)
        ? new FileInfo(menu.MenuButtonBackground).Length : 0L;
    }
  }
}
