/*
 * Wraps one native DICOM object whose handle is created in the constructor and freed by Dispose or
 * the finalizer. Setup points the native reader at caller memory, and the setters and getters read
 * and change tags by group and element. The numeric setters and the buffer calls go to native
 * functions directly; the string calls go through the native data set. Each buffer export pairs a
 * length call with a save into caller memory.
 */
using System;
using System.Runtime.CompilerServices;
using System.Linq;
using UnmanagedDcmtk;

namespace DicomWrapper {
    public partial class DCMAccess : IDisposable {
        /// <summary>
        /// Null until the constructor runs and again after Dispose, which uses null to mark the
        /// handle as freed.
        /// </summary>
        protected unsafe UnmanagedDcmtk.Dcmtk* _dcmtk = null;

        public unsafe DCMAccess() {
            _dcmtk = UnmanagedDcmtk.DCM_Create();
        }

        /// <summary>
        /// Frees the native object when Dispose was never called.
        /// </summary>
        ~DCMAccess() {
            Dispose(false);
        }

        /// <summary>
        /// The native object's data set, for the reading and writing that the subclasses do beyond these calls.
        /// </summary>
        protected unsafe DcmDataset Dataset => UnmanagedDcmtk.DCM_Dataset(_dcmtk);

        // Allow interoperability testing
        public static string echo(String returnString) {
            return returnString;
        }

        /// <summary>
        /// The pointer and length are handed to the native reader as they are; this class does not
        /// copy the memory.
        /// </summary>
        public unsafe void Setup(IntPtr stream, uint streamLength) {
            UnmanagedDcmtk.DCM_SetupStreamRead(_dcmtk, (void*)stream, streamLength);
        }

        /// <summary>
        /// Unlike Dispose, this keeps the native handle, so the object can still be used
        /// afterwards.
        /// </summary>
        public unsafe void Cleanup() {
            UnmanagedDcmtk.DCM_Cleanup(_dcmtk);
        }

        // Write functions
        public virtual unsafe int SetDcmEmptyTagValue(ushort group, ushort element) {
            return UnmanagedDcmtk.DCM_SetDcmEmptyTagValue(_dcmtk, group, element);
        }

        /// <summary>
        /// Each numeric setter calls the native overload chosen by the C# type of value and returns
        /// the native status unchanged.
        /// </summary>
        public virtual unsafe int SetDcmTagUInt16Value(ushort group, ushort element, ushort value) {
            return UnmanagedDcmtk.DCM_SetDcmTagValue(_dcmtk, group, element, value);
        }

        public virtual unsafe int SetDcmTagInt16Value(ushort group, ushort element, short value) {
            return UnmanagedDcmtk.DCM_SetDcmTagValue(_dcmtk, group, element, value);
        }

        public virtual unsafe int SetDcmTagUInt32Value(ushort group, ushort element, uint value) {
            return UnmanagedDcmtk.DCM_SetDcmTagValue(_dcmtk, group, element, value);
        }

        public virtual unsafe int SetDcmTagInt32Value(ushort group, ushort element, int value) {
            return UnmanagedDcmtk.DCM_SetDcmTagValue(_dcmtk, group, element, value);
        }

        public virtual unsafe int SetDcmTagDoubleValue(ushort group, ushort element, double value) {
            return UnmanagedDcmtk.DCM_SetDcmTagValue(_dcmtk, group, element, value);
        }

        /// <summary>
        /// Returns 0 whatever PutString did, so a caller gets no status from it as it does from the
        /// numeric setters.
        /// </summary>
        public virtual int SetDcmTagStringValue(ushort group, ushort element, string value) {
            Dataset.PutString(DcmDictionary.Tag(group, element), value);
            return 0;
        }

        // Read functions
        public virtual string GetDcmTagAsString(ushort group, ushort element) {
            return Dataset.GetString(DcmDictionary.Tag(group, element));
        }

        /// <summary>
        /// 0 where the tag is absent or holds no number.
        /// </summary>
        public virtual short GetDcmTagAsInt16(ushort group, ushort element) {
            short value;
            // Parsing uses short.TryParse, so "12" gives 12 and "40000" gives 0 because it does
            // not fit in 16 bits.
            return short.TryParse(GetDcmTagAsString(group, element), out value) ? value : (short)0;
        }

        // Save Data to Buffer
        public virtual unsafe uint GetBufferLength() {
            return (uint)UnmanagedDcmtk.DCM_GetDicomBufferLength(_dcmtk);
        }

        /// <summary>
        /// The length call for the same data gives a size for the caller's buffer.
        /// </summary>
        public virtual unsafe uint SaveAsBuffer(IntPtr stream, uint streamLength) {
            return (uint)UnmanagedDcmtk.DCM_SaveDicomBuffer(_dcmtk, (void*)stream, streamLength);
        }

        public virtual unsafe uint GetHeaderLength() {
            return (uint)UnmanagedDcmtk.DCM_GetHeaderBufferLength(_dcmtk);
        }

        public virtual unsafe uint SaveHeaderAsBuffer(IntPtr stream, uint streamLength) {
            return (uint)UnmanagedDcmtk.DCM_SaveHeaderBuffer(_dcmtk, (void*)stream, streamLength);
        }

        public virtual unsafe uint GetPrivateTagsLength() {
            return (uint)UnmanagedDcmtk.DCM_GetPrivateTagsLength(_dcmtk);
        }

        public virtual unsafe uint SavePrivateTagsAsBuffer(IntPtr stream, uint streamLength) {
            return (uint)UnmanagedDcmtk.DCM_SavePrivateTagsAsBuffer(_dcmtk, (void*)stream, streamLength);
        }

        #region IDisposable Pattern

        public void Dispose() {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is not read, so the finalizer and Dispose take the same path. The
        /// null check makes a second call do nothing.
        /// </summary>
        protected virtual unsafe void Dispose(bool disposing) {
            if (_dcmtk == null) return;
            UnmanagedDcmtk.DCM_Delete(_dcmtk);
            _dcmtk = null;
        }

        #endregion IDisposable Pattern
    }
}
