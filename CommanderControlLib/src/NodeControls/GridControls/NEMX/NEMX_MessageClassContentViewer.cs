/*
 * Picks and draws a small icon for a mail message's type in a grid cell. A static constructor
 * fills two lookup tables once: one keyed by the message-class string for old-style items, one
 * keyed by the ItemClass value for the rest. Paint reads the message node behind the cell and
 * shows the unread icon for unread non-report messages. Otherwise it looks up the matching table
 * and falls back to the system-mail icon, then draws the image centred horizontally. Measure
 * reports a fixed size, and any error while painting is traced and swallowed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using LanneTra.Nodes.Storage.NEMX;
using static LanneTra.Nodes.Storage.NEMX.Names;

using Elegant.Grid;
using System.Drawing;

namespace CommanderControlLib.NodeControls.GridControls.NEMX
{
  /// <summary>
  /// Holds no per-instance state, so every instance shares the static tables below.
  /// </summary>
  internal class NEMX_MessageClassContentViewer : ICellContentViewer
  {
    /// <summary>
    /// Maps a message-class string to an icon index. Keys match exactly and case-sensitively, so
    /// "IPM.Note" gets the mail icon but "IPM.Note.Custom" finds nothing.
    /// </summary>
    static Dictionary<string, int> typesImages = new Dictionary<string, int>();
    /// <summary>
    /// Maps an ItemClass value to an icon index. It is used for every message whose ItemClass is
    /// not OldStyle.
    /// </summary>
    static Dictionary<ItemClass, int> newTypesImages = new Dictionary<ItemClass, int>();

    /// <summary>
    /// These are cached separately because the three task classes reuse one index and Paint uses
    /// mailSystem as the fallback for unmapped classes.
    /// </summary>
    static int mailTasks, mailSystem;
    
    /// <summary>
    /// Runs once, before the type is first used. Dictionary.Add throws on a duplicate key, so each
    /// class string may appear only once in these lists.
    /// </summary>
    static NEMX_MessageClassContentViewer()
    {
      // Старые классы
      mailTasks = CommanderControlLib.Common.ImageKeeper.GetIconIndex("mailtasks");
      mailSystem = CommanderControlLib.Common.ImageKeeper.GetIconIndex("mailsystem");

      // IPM.NotRead Note Appointment Contact StickyNote Activity Post Task TaskRequest.Accept TaskRequest
      typesImages.Add("IPM.NotRead", CommanderControlLib.Common.ImageKeeper.GetIconIndex("mailsent"));
      typesImages.Add("IPM.Note", CommanderControlLib.Common.ImageKeeper.GetIconIndex("mail"));
      typesImages.Add("IPM.Note.RFC822.MIME", CommanderControlLib.Common.ImageKeeper.GetIconIndex("mail"));
      typesImages.Add("IPM.Appointment", CommanderControlLib.Common.ImageKeeper.GetIconIndex("mailcalendar"));
      typesImages.Add("IPM.Contact", CommanderControlLib.Common.ImageKeeper.GetIconIndex("mailcontacts"));
      typesImages.Add("IPM.StickyNote", CommanderControlLib.Common.ImageKeeper.GetIconIndex("mailnotes"));
      typesImages.Add("IPM.Activity", CommanderControlLib.Common.ImageKeeper.GetIconIndex("mailjournal"));
      typesImages.Add("IPM.Post", CommanderControlLib.Common.ImageKeeper.GetIconIndex("mailpost"));
      // Three task-related classes share the index cached above instead of looking it up again.
      typesImages.Add("IPM.Task", mailTasks);
      typesImages.Add("IPM.TaskRequest.Accept", mailTasks);
      typesImages.Add("IPM.TaskRequest", mailTasks);
      // Отчеты

      // REPORT.IPM.Note.IPNRN REPORT.IPM.Note.DR REPORT.IPM.Note.IPNNRN REPORT.IPM.Note.NDR
      // IPM.Recall.Report.Failure
      typesImages.Add("REPORT.IPM.Note.IPNRN", CommanderControlLib.Common.ImageKeeper.GetIconIndex("mailreport"));
      typesImages.Add("REPORT.IPM.Note.DR", CommanderControlLib.Common.ImageKeeper.GetIconIndex("mailreport"));
      typesImages.Add("REPORT.IPM.Note.IPNNRN", CommanderControlLib.Common.ImageKeeper.GetIconIndex("mailreport"));
      typesImages.Add("REPORT.IPM.Note.NDR", CommanderControlLib.Common.ImageKeeper.GetIconIndex("mailreport"));
      typesImages.Add("IPM.Recall.Report.Failure", CommanderControlLib.Common.ImageKeeper.GetIconIndex("mailreport"));
      // Meeting
      // IPM.Schedule.Meeting.Canceled IPM.Schedule.Meeting.Request
      // IPM.Schedule.Meeting.Resp.Tent IPM.Schedule.Meeting.Resp.Pos IPM.Schedule.Meeting.Resp.Neg
      typesImages.Add("IPM.Schedule.Meeting.Canceled", CommanderControlLib.Common.ImageKeeper.GetIconIndex("meeting"));
      typesImages.Add("IPM.Schedule.Meeting.Request", CommanderControlLib.Common.ImageKeeper.GetIconIndex("meeting"));
      typesImages.Add("IPM.Schedule.Meeting.Resp.Tent", CommanderControlLib.Common.ImageKeeper.GetIconIndex("meeting"));
      typesImages.Add("IPM.Schedule.Meeting.Resp.Pos", CommanderControlLib.Common.ImageKeeper.GetIconIndex("meeting"));
      typesImages.Add("IPM.Schedule.Meeting.Resp.Neg", CommanderControlLib.Common.ImageKeeper.GetIconIndex("meeting"));

      // Письмо
      newTypesImages.Add(ItemClass.ReadMessage, CommanderControlLib.Common.ImageKeeper.GetIconIndex("mail"));
      // Отправленные данные
      newTypesImages.Add(ItemClass.UnreadMessage, CommanderControlLib.Common.ImageKeeper.GetIconIndex("mailsent"));
      // Календарь
      newTypesImages.Add(ItemClass.CalendarItem, CommanderControlLib.Common.ImageKeeper.GetIconIndex("mailcalendar"));
      // Контакты
      newTypesImages.Add(ItemClass.ContactItem, CommanderControlLib.Common.ImageKeeper.GetIconIndex("mailcontacts"));
      // Задания
      newTypesImages.Add(ItemClass.TaskItem, CommanderControlLib.Common.ImageKeeper.GetIconIndex("mailtasks"));
      // Прочее
      newTypesImages.Add(ItemClass.UnknownItem, CommanderControlLib.Common.ImageKeeper.GetIconIndex("mailsystem"));
    }
    
    /// <summary>
    /// Always 36 by 16 pixels, whatever the cell holds, which leaves room around one 16-pixel icon.
    /// </summary>
    public Size Measure(Cell cell, Graphics g)
    {
      return new Size(36, 16);
    }

    public void Paint(Cell cell, Graphics g)
    {
      try
      {
        Rectangle bounds = cell.ContentRectangle;

        // Without an image list there is nothing to draw from, so the cell stays empty.
        if (cell.GridControl.ImageList != null)
        {
          int imageIndex = 0;

          // The cast assumes the cell holds a DataValue; any other type throws and lands in the
          // catch below. Rows whose node is not a NEMX_MessageNode get no icon.
          DataValue value = (DataValue)cell.DataValue;
          NEMX_MessageNode message = value.GridItem.Node as NEMX_MessageNode;
          if (message != null)
          {
            // Unread state wins over type, except for reports: a class containing "REPORT."
            // anywhere keeps its own icon even when unread.
            if (!message.Read && !message.MessageClass.Contains("REPORT."))
              typesImages.TryGetValue("IPM.NotRead", out imageIndex);
            else
            {
              // OldStyle items are identified only by their class string, so the string table is
              // used; all other items use the enum table.
              if (message.ItemClass == ItemClass.OldStyle)
              {
                // TryGetValue sets the index to 0 on a miss, so this explicit fallback is what
                // shows the system icon instead of image 0.
                if (!typesImages.TryGetValue(message.MessageClass, out imageIndex)) // если ИД не сопоставлен
                  imageIndex = mailSystem;
              }
              else if (!newTypesImages.TryGetValue(message.ItemClass, out imageIndex))
                imageIndex = mailSystem;
            }
            
            // Centres a 16-pixel icon horizontally. With the measured width of 36, x = (36 - 16) /
            // 2 = 10. The image is top-aligned.
            int x = (bounds.Width - 16) / 2;
            g.DrawImage(cell.GridControl.ImageList.Images[imageIndex], bounds.X + x, bounds.Y);
          }
        }
      }
      catch (Exception ex)
      {
        // The exception is written to the trace and not rethrown, so it never propagates out of
        // Paint.
        Trace.WriteLine(ex);
      }

    }
  }
}
