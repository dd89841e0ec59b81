/*
 * Carries a patient's Guid together with the path of a changed image.
 */
using System;

namespace VelnoLin.Data.PatientManagement.Contracts
{
    public class PatientImageChangedNotification
    {
        /// <summary>
        /// The imagePath argument is stored in PicturePath.
        /// </summary>
        public PatientImageChangedNotification(Guid patientGuid, string imagePath)
        {
            PatientGuid = patientGuid;
            PicturePath = imagePath;
        }

        public string PicturePath { get; set; }

        public Guid PatientGuid { get; set; }
    }
}
