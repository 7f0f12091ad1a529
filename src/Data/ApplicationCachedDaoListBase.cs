/*
 * Keeps a DAO list's cache in the application-wide MemoryStorageManager, keyed by the file name
 * given to the constructor. Each cache hook maps straight to that store's Exists, Delete, Load or
 * Save.
 */
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Views.UI.PopupWindow;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Data
{
  public class ApplicationCachedDaoListBase<T> : DaoListBase<T>
  {
    public ApplicationCachedDaoListBase (string filename) : base (filename)
    {
    }

    protected override bool ExistsInCache ()
    {
      return ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Exists (filename);
    }

    protected override void DeleteFromCache ()
    {
      ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Delete (filename);
    }

    protected override Option<List<T>> LoadFromCache ()
    {
      return ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Load<List<T>> (filename);
    }

    /// <summary>
    /// Saving replaces whatever list is stored under this file name, so two DAOs built with the
    /// same name share one cache entry.
    /// </summary>
    protected override void SaveToCache (List<T> data)
    {
      ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save<List<T>> (filename, data);
    }
  }
}
