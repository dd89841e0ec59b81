/*
 * Plain data classes that hold legacy metadata as a tree. An app holds exams and properties, and
 * an exam holds take frames and properties. A composite nests components and further composites,
 * and a component carries properties and named binary blobs. Properties nest through PropProps and
 * serialize themselves as three named entries.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;

namespace Evvovik.MediaStorage.ExternalLegacyMetadata
{
    /// <summary>
    /// Root of the tree; both lists start empty, so a fresh instance is never null at the first
    /// level.
    /// </summary>
    public class LegacyMetadataApp
    {
        public LegacyMetadataApp()
        {
            // The lists are created here so callers can add to them at once; a serializer or
            // caller that assigns null replaces them.
            Exams = new List<LegacyMetadataExam>();
            Properties = new List<LegacyMetadataProperty>();            
        }
        public List<LegacyMetadataExam> Exams { get; set; }
        public List<LegacyMetadataProperty> Properties { get; set; }
    }

    [ContainsSerializableStreams] // for legacy database storage (xml encoded blobs)
    public class LegacyMetadataBLOB
    {
        public LegacyMetadataBLOB()
        {
        }
        /// <summary>
        /// Sets only Name and FileName; RawBlob stays null until it is assigned separately.
        /// </summary>
        public LegacyMetadataBLOB(string name,string filename)
        {
            Name = name;
            FileName = filename;
        }

        public string Name { get; set; }

        /// <summary>
        /// Holds the blob content itself; Name and FileName only label it.
        /// </summary>
        public SerializableStream RawBlob { get; set; }

        public string FileName { get; set; }
    }

    /// <name>CompositeComponent</name>    
    /// <tags>meta/data, component, blob</tags>
    [ContainsSerializableStreams] // for legacy database storage (xml encoded blobs)
    public class LegacyMetadataComponent
    {
        public LegacyMetadataComponent()
        {
            Props = new List<LegacyMetadataProperty>();
            Blobs = new List<LegacyMetadataBLOB>();
        }
        public string Name { get; set; }
        public List<LegacyMetadataProperty> Props { get; set; }
        public List<LegacyMetadataBLOB> Blobs { get; set; }
    }

    /// <name>CompositeComponent</name>    
    /// <tags>meta/data, volume, blob</tags>
    [ContainsSerializableStreams] // for legacy database storage (xml encoded blobs)
    public class LegacyMetadataComposite
    {
        /// <summary>
        /// A composite can contain composites through Cs, so the tree has no fixed depth, and
        /// components hang off any level through Cn.
        /// </summary>
        public LegacyMetadataComposite()
        {
            Props = new List<LegacyMetadataProperty>();
            Cn = new List<LegacyMetadataComponent>();
            Cs = new List<LegacyMetadataComposite>();
        }
        public string Name { get; set; }
        public List<LegacyMetadataProperty> Props { get; set; }
        public List<LegacyMetadataComponent> Cn { get; set; }
        public List<LegacyMetadataComposite> Cs { get; set; }
    }

    public class LegacyMetadataExam
    {
        public LegacyMetadataExam()
        {
            TakeFrames = new List<LegacyMetadataTakeFrame>();
            Properties = new List<LegacyMetadataProperty>();
        }
        public List<LegacyMetadataTakeFrame> TakeFrames { get; set; }
        public List<LegacyMetadataProperty> Properties { get; set; }

        public System.Int32 BackgroundColor { get; set; }
        public System.Boolean BrightnessContrastLimitROI { get; set; }
        public System.Int32 Height { get; set; }
        public System.String ID { get; set; }
        public System.Boolean Modified { get; set; }
        public System.String Name { get; set; }
        public System.Int32 ObjectsCount { get; set; }
        public System.Int32 TakeFrameTitleHeight { get; set; }
        public System.DateTime TimeStamp { get; set; }
        public System.Int32 Width { get; set; }
        public System.Single XPelsPerMeter { get; set; }
        public System.Single YPelsPerMeter { get; set; }
        public bool IsActiveExam { get; set; }

    }

    /// <name>MediaBaseDto</name>    
    /// <tags>meta/data, mediabase</tags>
    [ContainsSerializableStreams] // for legacy database storage (xml encoded blobs)
    public class LegacyMetadataMediaBase
    {
        /// <summary>
        /// ExtensionString starts as an empty string rather than null, so readers can use it
        /// without a null check.
        /// </summary>
        public LegacyMetadataMediaBase()
        {
            ExtensionString = String.Empty;
        }

        public string ExtensionString { get; set; }
    }

    public class LegacyMetadataMesh
    {
        public LegacyMetadataMesh()
        {
            CnProps = new List<LegacyMetadataProperty>();
            CsProps = new List<LegacyMetadataProperty>();
        }
        public List<LegacyMetadataProperty> CnProps { get; set; }//props for components
        public List<LegacyMetadataProperty> CsProps { get; set; }//props for composite
    }

    [Serializable]
    public class LegacyMetadataProperty : ISerializable
    {
        /// <summary>
        /// Leaves Key, Value and PropProps all null; only the key/value constructor creates an
        /// empty PropProps list.
        /// </summary>
        public LegacyMetadataProperty()
        {
        }

        public LegacyMetadataProperty(string key, string value)
        {
            Key = key;
            Value = value;
            // A property built this way can take child properties at once, forming a nested
            // key/value tree.
            PropProps = new List<LegacyMetadataProperty>();
        }

        public string Key { get; set; }

        public string Value { get; set; }

        public List<LegacyMetadataProperty> PropProps { get; set; }

        /// <summary>
        /// Reads back what GetObjectData stored.
        /// </summary>
        protected LegacyMetadataProperty(SerializationInfo info, StreamingContext context)
        {
            // Entry names come from nameof, so renaming Key, Value or PropProps changes the stored
            // names and older serialized data no longer reads back.
            Key = info.GetString(nameof(Key));
            Value = info.GetString(nameof(Value));
            // The nested list is read back as a whole; its elements go through this same
            // constructor, so nesting of any depth is restored.
            PropProps = (List<LegacyMetadataProperty>)info.GetValue(nameof(PropProps), typeof(List<LegacyMetadataProperty>));
        }

        /// <summary>
        /// Stores Key, Value and PropProps, each under its property name.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                // A null info is rejected before any entry is written.
                throw new ArgumentNullException("LegacyMetadataProperty");
            }
            info.AddValue(nameof(Key), Key);
            info.AddValue(nameof(Value), Value);
            info.AddValue(nameof(PropProps), PropProps);
        }
    }
}
