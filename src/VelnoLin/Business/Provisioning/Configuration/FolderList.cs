/*
 * Holds the Folder entries from a configuration section as FolderListElement objects keyed by
 * their Name attribute. It works the same way as FileList. It adds MatchPatterns, which projects
 * each entry's pattern for callers that need only the patterns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace VelnoLin.Business.Provisioning.Configuration
{
   [ConfigurationCollection(typeof(FolderListElement), AddItemName = "Folder", CollectionType = ConfigurationElementCollectionType.BasicMap)]
   public class FolderList : ConfigurationElementCollection, IEnumerable<FolderListElement>
   {
      #region Public Methods

      /// <summary>
      /// Setting an index removes any entry already there and inserts the new one at that same
      /// position, so a replacement keeps the list order.
      /// </summary>
      public FolderListElement this[int index]
      {
         get
         {
            return (FolderListElement)BaseGet(index);
         }
         set
         {
            if (BaseGet(index) != null)
            {
               BaseRemoveAt(index);
            }
            BaseAdd(index, value);
         }
      }

      public void Add(FolderListElement folderListElement)
      {
         BaseAdd(folderListElement);
      }

      public void Clear()
      {
         BaseClear();
      }

      protected override ConfigurationElement CreateNewElement() =>
          new FolderListElement();

      protected override object GetElementKey(ConfigurationElement element) =>
          ((FolderListElement)element).Name;

      public void Remove(FolderListElement folderListElement)
      {
         BaseRemove(folderListElement.Name);
      }

      public void RemoveAt(int index)
      {
         BaseRemoveAt(index);
      }

      public void Remove(string name)
      {
         BaseRemove(name);
      }

      IEnumerator<FolderListElement> IEnumerable<FolderListElement>.GetEnumerator()
      {
         for (var i = 0; i < Count; i++)
         {
            yield return BaseGet(i) as FolderListElement;
         }
      }

      /// <summary>
      /// The projection is lazy, so it reads whatever entries are present when it is enumerated, in
      /// collection order, giving one pattern per entry.
      /// </summary>
      public IEnumerable<string> MatchPatterns => this.Select(elem => elem.MatchPattern);

      /// <summary>
      /// Each folder shows as, for example, "Name='x';MatchPattern='*.log'", and the entries are
      /// separated by commas.
      /// </summary>
      public override string ToString() =>
          String.Join(",", this);
      #endregion Public Methods
   }
}
