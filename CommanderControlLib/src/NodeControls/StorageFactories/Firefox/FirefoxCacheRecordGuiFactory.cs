/*
 * GUI factory for Firefox cache records. It returns one select processor, created with the factory
 * and reused for every call.
 */
using CommanderControlLib.NodeControls.SelectProcessors;

namespace CommanderControlLib.NodeControls.StorageFactories.Firefox
{
  public class FirefoxCacheRecordGuiFactory : StorageFileGuiFactory
  {
    private FirefoxCacheRecordSelectProcessor selectProcessor = new FirefoxCacheRecordSelectProcessor();

    public override ISelectProcessor GetSelectProcessor()
    {
      return selectProcessor; // не обязательно создавать новый обработчик
    }
  }
}
