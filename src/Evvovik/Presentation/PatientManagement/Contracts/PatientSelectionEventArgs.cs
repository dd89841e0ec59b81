/*
 * Event arguments carrying the row number of a patient selection. The value is fixed at
 * construction and only readable afterwards.
 */
using System;

namespace Evvovik.Presentation.PatientManagement.Contracts
{
    public class PatientSelectionEventArgs : EventArgs
    {
        private int _rowNumber;

        public PatientSelectionEventArgs(int rowNumber)
        {
            _rowNumber = rowNumber;
        }

        public int RowNumber
        {
            get { return _rowNumber; }
        }
    }
}
