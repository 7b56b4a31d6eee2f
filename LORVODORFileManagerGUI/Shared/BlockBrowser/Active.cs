/*
 * Process-wide static holders for block-browser state; reference slots stay null, despite
 * non-nullable types, until code assigns them.
 */
using System;

namespace LORVODOR.FileManager.GUI.Shared.BlockBrowser;

public class Active
{
  public static GUI.BlockBrowser.BlockBrowserWindow Current { get; set; } = null!;

  public static string DragingFile { get; set; } = null!;

  public static bool IsAutoCADPlugin { get; set; }

  public static Action InsertBlockAction { get; set; } = null!;
}
