/*
 * Holds the patient list's serializable sort setting, a column id and a direction, which default
 * to ascending by last name.
 */
namespace VelnoLin.Presentation.PatientManagement
{
   using System;
   using System.ComponentModel;
   using VelnoLin.Business.Model.Contracts.Configuration;
   using VelnoLin.Business.PatientManagement;

   [Serializable]
   public class PatientListSortConfiguration : IVersionableSidexisConfiguration
   {
      public PatientListSortConfiguration()
      {
         ColumnId = PatientListDefinitions.LastNamePropertyName;
         SortDirection = ListSortDirection.Ascending;
      }

      public string TypeIdentifier
      {
         // The identifier is the class name itself, so renaming the class changes it.
         get { return nameof(PatientListSortConfiguration); }
      }

      public bool IsRelevantForNotification
      {
         get { return false; }
      }

      public string ColumnId { get; set; }

      public ListSortDirection SortDirection { get; set; }
   }
}
