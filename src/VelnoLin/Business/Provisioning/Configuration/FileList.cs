/*
 * Holds the File entries read from a configuration section as FileListElement objects keyed by
 * their Name attribute. The configuration system creates entries through CreateNewElement and
 * indexes them through GetElementKey, while the public members add, replace, remove and enumerate
 * entries by position or by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace VelnoLin.Business.Provisioning.Configuration
{
   [ConfigurationCollection(typeof(FileListElement), AddItemName = "File", CollectionType = ConfigurationElementCollectionType.BasicMap)]
   public class FileList : ConfigurationElementCollection, IEnumerable<FileListElement>
   {
      #region Public Methods

      /// <summary>
      /// Setting an index removes any entry already there and inserts the new one at that same
      /// position, so a replacement keeps the list order.
      /// </summary>
      public FileListElement this[int index]
      {
         get
         {
            return (FileListElement)BaseGet(index);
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

      public void Add(FileListElement FileListElement)
      {
         BaseAdd(FileListElement);
      }

      public void Clear()
      {
         BaseClear();
      }

      protected override ConfigurationElement CreateNewElement() =>
          new FileListElement();

      /// <summary>
      /// Name is the key, so Remove(string) and Remove(FileListElement) both look entries up by
      /// name.
      /// </summary>
      protected override object GetElementKey(ConfigurationElement element) =>
          ((FileListElement)element).Name;

      public void Remove(FileListElement FileListElement)
      {
         BaseRemove(FileListElement.Name);
      }

      public void RemoveAt(int index)
      {
         BaseRemoveAt(index);
      }

      public void Remove(string name)
      {
         BaseRemove(name);
      }

      IEnumerator<FileListElement> IEnumerable<FileListElement>.GetEnumerator()
      {
         for (var i = 0; i < Count; i++)
         {
            yield return BaseGet(i) as FileListElement;
         }
      }

      /// <summary>
      /// Joins each entry's own text with commas; for example, files a and b give
      /// "Name='a',Name='b'".
      /// </summary>
      public override string ToString() =>
          String.Join(",", this);
      #endregion Public Methods
   }
}
