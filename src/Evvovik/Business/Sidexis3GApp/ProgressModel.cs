/*
 * Takes a one-time snapshot of an IProgressToken's description, long description, progress value
 * and id. Each value is exposed as a property that raises PropertyChanged. Every setter compares
 * the new value with the stored one first, so notifications fire only on actual change. Id has a
 * private setter, so the constructor is the only place that sets it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.Sidexis3GApp.Contracts;

namespace Evvovik.Business.Sidexis3GApp
{
    public class ProgressModel : NotifyPropertyChangedBase,
                                 IProgressModel
    {
        private string _description;
        private string _longDescription;
        private float _progressValue;
        private Guid _id;

        public ProgressModel(IProgressToken progressToken)
        {
            // The assert only runs in debug builds; in release a null token fails on the next line
            // with a NullReferenceException.
            Debug.Assert(progressToken != null);

            // Values are copied once and the token is not kept, so later token updates reach the
            // model only through these setters.
            Description = progressToken.Description;
            LongDescription = progressToken.LongDescription;
            ProgressValue = progressToken.ProgressValue;
            Id = progressToken.Id;
        }

        public string Description
        {
            get { return _description; }
            set
            {
                if (_description == value)
                {
                    return;
                }

                _description = value;
                RaisePropertyChanged(() => Description);
            }
        }

        public string LongDescription
        {
            get { return _longDescription; }
            set
            {
                if (_longDescription == value)
                {
                    return;
                }

                _longDescription = value;
                RaisePropertyChanged(() => LongDescription);
            }
        }
        
        public float ProgressValue
        {
            get { return _progressValue; }
            set
            {
                // Uses AlmostEqual rather than ==, so a difference it treats as negligible is
                // neither stored nor announced.
                if (_progressValue.AlmostEqual(value))
                {
                    return;
                }

                _progressValue = value;
                RaisePropertyChanged(() => ProgressValue);
            }
        }

        public Guid Id
        {
            get { return _id; }
            private set
            {
                if (_id == value)
                {
                    return;
                }

                _id = value;
                RaisePropertyChanged(() => Id);
            }
        }
    }
}
