/*
 * GUI factory for email attachments. It hands out one shared EmailAttachmentSelectProcessor, so
 * attachments also get the email viewer.
 */
using CommanderControlLib.NodeControls.SelectProcessors;

namespace CommanderControlLib.NodeControls.StorageFactories.NEMX
{
  public class NEMX_AttachmentGuiFactory : StorageFileGuiFactory
  {
    private EmailAttachmentSelectProcessor selectProcessor = new EmailAttachmentSelectProcessor();

    public override ISelectProcessor GetSelectProcessor()
    {
      return selectProcessor; // не обязательно создавать новый обработчик
    }
  }
}
