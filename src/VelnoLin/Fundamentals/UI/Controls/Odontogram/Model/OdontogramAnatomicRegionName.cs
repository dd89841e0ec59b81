namespace VelnoLin.Fundamentals.UI.Controls.Odontogram.Model
{
    /// <summary>
    /// The teeth of the tooth chart, by their two-digit FDI numbers: quadrants 1 to 4 hold the
    /// permanent teeth, 5 to 8 the primary ones. Names and numbers are those of
    /// VelnoLin.Tools.Types.AnatomicRegionName.
    /// </summary>
    public enum OdontogramAnatomicRegionName
    {
        Tooth11 = 11, Tooth12, Tooth13, Tooth14, Tooth15, Tooth16, Tooth17, Tooth18,
        Tooth21 = 21, Tooth22, Tooth23, Tooth24, Tooth25, Tooth26, Tooth27, Tooth28,
        Tooth31 = 31, Tooth32, Tooth33, Tooth34, Tooth35, Tooth36, Tooth37, Tooth38,
        Tooth41 = 41, Tooth42, Tooth43, Tooth44, Tooth45, Tooth46, Tooth47, Tooth48,
        Tooth51 = 51, Tooth52, Tooth53, Tooth54, Tooth55,
        Tooth61 = 61, Tooth62, Tooth63, Tooth64, Tooth65,
        Tooth71 = 71, Tooth72, Tooth73, Tooth74, Tooth75,
        Tooth81 = 81, Tooth82, Tooth83, Tooth84, Tooth85
    }
}
