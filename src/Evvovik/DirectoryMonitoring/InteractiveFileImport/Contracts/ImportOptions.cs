/*
 * Holds three import switches in a change-notifying object. Each setter returns early when the
 * value is unchanged; otherwise it stores the value and calls RaisePropertyChanged with a lambda
 * naming the property. ToString renders all three flags in one line.
 */
using System.Linq.Expressions;
using VelnoLin.Tools.Types;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts
{
    public class ImportOptions : NotifyPropertyChangedBase
    {
        private bool _autoImport; 
        private bool _importDuplicates;
        private bool _deleteFilesAfterImport;

        public ImportOptions()
        {
            // The fields already default to false, so these assignments hit the early return in
            // each setter and raise no notifications.
            AutoImport = false;
            ImportDuplicates = false;
            DeleteFilesAfterImport = false;
        }

        public bool AutoImport
        {
            get
            {
                return _autoImport;
            }
            set
            {
                if (_autoImport == value)
                    return;
                _autoImport = value;
                RaisePropertyChanged(() => AutoImport);
            }
        }

        public bool ImportDuplicates
        {
            get
            {
                return _importDuplicates;
            }
            set
            {
                if (_importDuplicates == value)
                    return;
                _importDuplicates = value;
                RaisePropertyChanged(() => ImportDuplicates);
            }
        }

        public bool DeleteFilesAfterImport
        {
            get
            {
                return _deleteFilesAfterImport;
            }
            set
            {
                if (_deleteFilesAfterImport == value)
                    return;
                _deleteFilesAfterImport = value;
                RaisePropertyChanged(() => DeleteFilesAfterImport);
            }
        }

        public override string ToString()
        {
            // With the defaults this gives: Import Options: AutoImport: False, ImportDuplicates:
            // False, DeleteFilesAfterImport: False.
            return string.Format("Import Options: AutoImport: {0}, ImportDuplicates: {1}, DeleteFilesAfterImport: {2}", AutoImport, ImportDuplicates, DeleteFilesAfterImport);
        }
    }
}
