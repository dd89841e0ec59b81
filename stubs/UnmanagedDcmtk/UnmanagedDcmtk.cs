// Stand-in for the native DCMTK functions that DicomWrapper.DCMAccess calls (C++ namespace UnmanagedDcmtk,
// seen from C# as DicomWrapper.UnmanagedDcmtk). Real: each Dcmtk handle owns a managed DcmDataset; reading a
// buffer into it, setting values, and writing the whole file, its header (all but the pixel data) or its private
// tags into a caller's buffer. DCM_Create, DCM_Delete and DCM_Dataset are the handle's life and the managed
// wrapper's access to its data set, which the native library gave through its C++ classes.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnmanagedDcmtk;

namespace DicomWrapper
{
    public static unsafe class UnmanagedDcmtk
    {
        public struct Dcmtk
        {
            internal int Id;
        }

        private static readonly Dictionary<int, DcmDataset> Sets = new Dictionary<int, DcmDataset>();
        private static int _lastId;

        public static Dcmtk* DCM_Create()
        {
            var dcmtk = (Dcmtk*)Marshal.AllocHGlobal(sizeof(Dcmtk));
            lock (Sets)
            {
                dcmtk->Id = ++_lastId;
                Sets[dcmtk->Id] = new DcmDataset();
            }
            return dcmtk;
        }

        public static void DCM_Delete(Dcmtk* dcmtk)
        {
            if (dcmtk == null) return;
            lock (Sets) Sets.Remove(dcmtk->Id);
            Marshal.FreeHGlobal((IntPtr)dcmtk);
        }

        public static DcmDataset DCM_Dataset(Dcmtk* dcmtk)
        {
            if (dcmtk == null) throw new ArgumentNullException(nameof(dcmtk), "The DICOM object was not created");
            lock (Sets) return Sets[dcmtk->Id];
        }

        /// <summary>Reads the DICOM data at <paramref name="stream"/>; the data is copied, so the memory may go afterwards.</summary>
        public static void DCM_SetupStreamRead(Dcmtk* dcmtk, void* stream, uint streamLength)
        {
            var data = new byte[streamLength];
            Marshal.Copy((IntPtr)stream, data, 0, (int)streamLength);
            DCM_Dataset(dcmtk).Read(data);
        }

        public static void DCM_Cleanup(Dcmtk* dcmtk) => DCM_Dataset(dcmtk).Clear();

        public static int DCM_SetDcmEmptyTagValue(Dcmtk* dcmtk, ushort group, ushort element) =>
            Set(dcmtk, set => set.PutEmpty(DcmDictionary.Tag(group, element)));

        public static int DCM_SetDcmTagValue(Dcmtk* dcmtk, ushort group, ushort element, ushort value) => SetNumber(dcmtk, group, element, "US", value);
        public static int DCM_SetDcmTagValue(Dcmtk* dcmtk, ushort group, ushort element, short value) => SetNumber(dcmtk, group, element, "SS", value);
        public static int DCM_SetDcmTagValue(Dcmtk* dcmtk, ushort group, ushort element, uint value) => SetNumber(dcmtk, group, element, "UL", value);
        public static int DCM_SetDcmTagValue(Dcmtk* dcmtk, ushort group, ushort element, int value) => SetNumber(dcmtk, group, element, "SL", value);
        public static int DCM_SetDcmTagValue(Dcmtk* dcmtk, ushort group, ushort element, double value) => SetNumber(dcmtk, group, element, "FD", value);

        public static int DCM_GetDicomBufferLength(Dcmtk* dcmtk) => Whole(dcmtk).Length;
        public static int DCM_SaveDicomBuffer(Dcmtk* dcmtk, void* stream, uint streamLength) => Copy(Whole(dcmtk), stream, streamLength);
        public static int DCM_GetHeaderBufferLength(Dcmtk* dcmtk) => Header(dcmtk).Length;
        public static int DCM_SaveHeaderBuffer(Dcmtk* dcmtk, void* stream, uint streamLength) => Copy(Header(dcmtk), stream, streamLength);
        public static int DCM_GetPrivateTagsLength(Dcmtk* dcmtk) => Private(dcmtk).Length;
        public static int DCM_SavePrivateTagsAsBuffer(Dcmtk* dcmtk, void* stream, uint streamLength) => Copy(Private(dcmtk), stream, streamLength);

        private static byte[] Whole(Dcmtk* dcmtk) => DCM_Dataset(dcmtk).Write(e => true);
        private static byte[] Header(Dcmtk* dcmtk) => DCM_Dataset(dcmtk).Write(e => e.Tag != 0x7FE00010);
        private static byte[] Private(Dcmtk* dcmtk) => DCM_Dataset(dcmtk).Write(e => (e.Tag >> 16) % 2 == 1);

        /// <summary>Copies the encoded file into the caller's buffer; -1 where it doesn't fit, else the bytes written.</summary>
        private static int Copy(byte[] data, void* stream, uint streamLength)
        {
            if (data.Length > streamLength) return -1;
            Marshal.Copy(data, 0, (IntPtr)stream, data.Length);
            return data.Length;
        }

        private static int SetNumber(Dcmtk* dcmtk, ushort group, ushort element, string vr, double value) =>
            Set(dcmtk, set => set.PutNumber(DcmDictionary.Tag(group, element), vr, value));

        /// <summary>0 where the value was set, -1 where it could not be.</summary>
        private static int Set(Dcmtk* dcmtk, Action<DcmDataset> set)
        {
            try
            {
                set(DCM_Dataset(dcmtk));
                return 0;
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException)
            {
                return -1;
            }
        }
    }
}
