namespace Evvovik.SidexisXGStub.RenbeDex
{
	/// <summary>
	/// Specifies constants that identify the types of NG objects.
	/// </summary>
    public enum NGType
    {
	    /// <summary>Unspecified NGType as result of a function/command.</summary>
	    NGNone          = -1,
        /// <summary>Unknown NGType.</summary>
        NGUnknown		= 0,
        /// <summary>Synonymous with an exposure - an entire protocol can be created through this type.</summary>
        NGTake			= 1,
        /// <summary>Unused field for future release.</summary>
        NGDiagnosis		= 2,
        /// <summary>Synonymous with an arrow.</summary>
        NGArrow			= 3,
        /// <summary>Synonyomous with a region of interest container.</summary>
        NGRoi			= 4,
        /// <summary>Indicates a length measurement object (on 2D images).</summary>
        NGLength		= 5,
        /// <summary>Synonomous with a text object.</summary>
        NGText			= 6,
        /// <summary>Indicates an angle measurement object (on 2D images).</summary>
        NGAngle			= 7,
        /// <summary>Similar to a region of interest.</summary>
        NGCut			= 8,
        /// <summary>Indicates a newly (re)created composite object.</summary>
        NGImage			= 9,
        /// <summary>Same as <see cref="NGTake"/>.</summary>
        Exam			= 10,
        /// <summary>"Freehand drawing" object.</summary>
        NGPolyline		= 11,
        /// <summary>Rectangle object.</summary>
        NGRect			= 12,
        /// <summary>Ellipsis object.</summary>
        NGEllipse		= 13,
        /// <summary>Synonymous with an image.</summary>
        NGSymbol		= 14,
        /// <summary>Indicates a look-up table component.</summary>
        NGLUT			= 15,
        /// <summary>Indicates an imaging object (composite) that is used to draw graphics over anbackground image.</summary>
        NGOverlayImage	= 16,
        /// <summary>Indicates a patient structure.</summary>
		NGPatient		= 17,
    }
}
