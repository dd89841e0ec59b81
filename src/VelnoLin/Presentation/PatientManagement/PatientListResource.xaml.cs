/*
 * Declares the resource keys for the patient list's column header templates in their default,
 * descending and ascending states.
 */
namespace VelnoLin.Presentation.PatientManagement
{
   using System.Windows;

   public static class PatientListResourceKeys
   {
      #region Patient list headers

      /// <summary>
      /// Each key gets its own new object as its id, so the three keys stay distinct though they
      /// share the owner type.
      /// </summary>
      public static readonly ComponentResourceKey PatientListDefaultHeaderTemplateKey = new ComponentResourceKey(typeof(PatientListResourceKeys), new object());

      public static readonly ComponentResourceKey PatientListDescendingHeaderTemplateKey = new ComponentResourceKey(typeof(PatientListResourceKeys), new object());

      public static readonly ComponentResourceKey PatientListAscendingHeaderTemplateKey = new ComponentResourceKey(typeof(PatientListResourceKeys), new object());

      #endregion
   }
}
