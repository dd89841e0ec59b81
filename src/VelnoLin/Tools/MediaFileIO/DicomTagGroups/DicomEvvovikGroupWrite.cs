namespace VelnoLin.Tools.MediaFileIO.DicomTagGroups
{
    /// <summary>
    /// Wrapper class encapsulating the EVVOVIK private tag group (Manufacturer: "Evvovik_Image" ) To give your tag access, create a class, with a constructor that takes a  DicomFileWriter class as input parameter, and implement property getters and setters for your tags.  The DicomFileWriter class has public methods SetTag that you can use in the getters and setters:
    /// </summary>
    public class DicomEvvovikGroupWrite
    {
        // EVVOVIK-specific private XML image dump tags within DICOM files
        public uint?   PrivImageXmlDumpLength      {
                                                       set
                                                       {
                                                           // Null leaves the tag untouched; setting the dump
                                                           // later overwrites this length with the real byte
                                                           // count.
                                                           if (value.HasValue)
                                                               _dcmAccess.SetTag(0x8003, 0x1020, value.Value);
                                                       }
                                                   }

        public string  PrivImageXmlDump            {
                                                       set
                                                       {
                                                           // A null value leaves the whole group untouched, so
                                                           // no creator or empty dump is written.
                                                           if (value == null)
                                                               return;
                                                           // The private creator string is written first so the
                                                           // 0x10 block owns the 0x1000-0x10FF elements that
                                                           // follow; changing it orphans those tags for
                                                           // readers.
                                                           _dcmAccess.SetTag(0x8003, 0x0010, @"Evvovik - Image (ID, Version, Size, Dump, GUID) 0");
                                                           _dcmAccess.SetTag(0x8003, 0x1000, @"ImageDump");
                                                           _dcmAccess.SetTag(0x8003, 0x1010, @"V.1.0");
                                                           // Length and bytes both use Encoding.Default, so the
                                                           // stored length always matches the stored byte
                                                           // count; an empty string writes length 0 and an
                                                           // empty array.
                                                           _dcmAccess.SetTag(0x8003, 0x1020, (uint)System.Text.Encoding.Default.GetByteCount(value));
                                                           _dcmAccess.SetTag(0x8003, 0x1030, System.Text.Encoding.Default.GetBytes(value));
                                                           _dcmAccess.SetTag(0x8003, 0x1040, string.Empty);
                                                       }
                                                   }

        /// <summary>
        /// Every setter writes through this writer immediately; nothing is buffered in the wrapper.
        /// </summary>
        public DicomEvvovikGroupWrite(DicomFileWrapper.DicomFileWriter dcmAccess)
        {
            _dcmAccess = dcmAccess;
        }
        private readonly DicomFileWrapper.DicomFileWriter _dcmAccess;
    }
}
