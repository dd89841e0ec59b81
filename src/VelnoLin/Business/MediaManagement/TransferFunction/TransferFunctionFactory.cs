/*
 * Builds and converts colour transfer functions made of fourteen control points: a transparent air
 * box, five coloured boxes each given by a left and a right point, and two closing points at 1.
 * Create returns the fixed default or Axeos table. When the volume carries material information,
 * it instead runs the default through three steps. ConvertToGaussianRepresentation reduces the
 * boxes to six region means and colours, ApplyMaterialParameters moves those means using a matched
 * material entry, and ConvertToSmoothedBoxTransferFunction rebuilds boxes from the means. All
 * members are static and share no state; CalcRegionBoundsForTF separately derives eight region
 * bounds from a transfer function's points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;
using VelnoLin.Resources.Properties;

namespace VelnoLin.Business.MediaManagement.TransferFunction;

/// <summary>
/// Factory class for creation and convertion between transfer function types
/// </summary>
public abstract class TransferFunctionFactory
{
    /// <summary>
    /// Factory method for creation of transfer function according to provided volume
    /// </summary>
    public static TransferFunctionModel Create(IVolumeModel volume)
    {
        // A null volume gets the default table; the material path is taken only when
        // MaterialInformation holds at least one entry, otherwise IsAxeosVolume chooses between
        // the two fixed tables.
        if (volume == null)
        {
            return CreateOriginalTransferFunction();
        }

        if (volume.MaterialInformation != null && volume.MaterialInformation.Any())
        {
            return CreateTransferFunctionForMaterialParams(volume);
        }

        return volume.IsAxeosVolume ? CreateAxeosTransferFunction() : CreateOriginalTransferFunction();
    }

    /// <summary>
    /// Convert transfer function into gaussian representation
    /// </summary>
    /// <returns>List of region - region edges, middle point and region color</returns>
    public static IList<RegionDefinition> ConvertToGaussianRepresentation(ITransferFunctionModel transferFunction)
    {
        IList<RegionDefinition> result = new List<RegionDefinition>();

        // Expects at least 12 control points laid out as in the fixed tables, since a shorter list
        // throws from the indexer. Point 1 is the air box's right edge, so half of it becomes the
        // air mean, e.g. 0.38069 / 2 = 0.19034 for the default table;
        // ConvertToSmoothedBoxTransferFunction doubles it back.
        double volumeMaxValue = transferFunction.ControlPoints[1].Value;

        Color originalTfBackgroundColor = transferFunction.ControlPoints[0].Color;

        double meanValue = volumeMaxValue / 2.0;

        result.Add(new RegionDefinition(RegionsEnum.Air, meanValue, originalTfBackgroundColor));

        // Region k takes points 2k and 2k+1 as its edges and the left point's colour. The counter
        // is cast straight to RegionsEnum, so enum values 1 to 5 must follow the box order.
        // Default region 1: (0.40483 + 0.45310) / 2 = 0.42897.
        for (int regionCounter = 1; regionCounter < 6; regionCounter++)
        {
            int regionLeftIndex = 2 * regionCounter;
            int regionRightIndex = regionLeftIndex + 1;

            double regionLeftEdge = transferFunction.ControlPoints[regionLeftIndex].Value;
            double regionRightEdge = transferFunction.ControlPoints[regionRightIndex].Value;

            Color regionColor = transferFunction.ControlPoints[regionLeftIndex].Color;

            double meanPoint = (regionLeftEdge + regionRightEdge) / 2;

            result.Add(new RegionDefinition((RegionsEnum)regionCounter, meanPoint, regionColor));
        }
        return result;
    }

    /// <summary>
    /// create a smooth box transfer function using gaussians representation
    /// </summary>
    /// <param name="gaussianRepresentation">gaussians representation</param>
    /// <param name="transferFunctionTitle">box transfer function name</param>
    /// <returns>TransferFunctionModel object</returns>
    public static TransferFunctionModel ConvertToSmoothedBoxTransferFunction(IList<RegionDefinition> gaussianRepresentation, string transferFunctionTitle)
    {
        // Each region's box width is derived from the means alone. The first width is mean 1 minus
        // the air box edge (twice the air mean), and each later one is the gap between
        // neighbouring means minus the previous width. The input must hold at least six regions.
        RegionDefinition air = gaussianRepresentation[0];
        double previousDistance = air.MeanIntensity;
        List<double> distances = new List<double>();
        for (int i = 1; i < 6; i++)
        {
            double currentDistane = gaussianRepresentation[i].MeanIntensity - gaussianRepresentation[i - 1].MeanIntensity - previousDistance;
            // Region 1 has no previous box width, so the air edge is used in place of the gap
            // formula.
            if (i == 1)
            {
                currentDistane = gaussianRepresentation[i].MeanIntensity - 2 * previousDistance;
            }
            previousDistance = currentDistane;
            distances.Add(currentDistane);
        }

        // Every region i becomes a box of width distances[i-1] centred on its mean, with both
        // points in its colour. Default round trip: air edge 2 * 0.19034 = 0.38069, width 0.42897
        // - 0.38069 = 0.04828, box 0.40483 to 0.45310, matching the original points. Region 2 mean
        // 0.56000 gives width 0.56000 - 0.42897 - 0.04828 = 0.08275, again its original box. The
        // last two points stay fixed at 1 and transparent.
        ControlPointModel[] controlPoints = {
            new ControlPointModel(0.0, air.RegionColor, 0.0),
            new ControlPointModel(air.MeanIntensity * 2, air.RegionColor, 0.0),
            new ControlPointModel(gaussianRepresentation[1].MeanIntensity - 0.5 * distances[0], gaussianRepresentation[1].RegionColor, 0.0),
            new ControlPointModel(gaussianRepresentation[1].MeanIntensity + 0.5 * distances[0], gaussianRepresentation[1].RegionColor, 0.0),
            new ControlPointModel(gaussianRepresentation[2].MeanIntensity - 0.5 * distances[1], gaussianRepresentation[2].RegionColor, 0.0),
            new ControlPointModel(gaussianRepresentation[2].MeanIntensity + 0.5 * distances[1], gaussianRepresentation[2].RegionColor, 0.0),
            new ControlPointModel(gaussianRepresentation[3].MeanIntensity - 0.5 * distances[2], gaussianRepresentation[3].RegionColor, 0.0),
            new ControlPointModel(gaussianRepresentation[3].MeanIntensity + 0.5 * distances[2], gaussianRepresentation[3].RegionColor, 0.0),
            new ControlPointModel(gaussianRepresentation[4].MeanIntensity - 0.5 * distances[3], gaussianRepresentation[4].RegionColor, 0.0),
            new ControlPointModel(gaussianRepresentation[4].MeanIntensity + 0.5 * distances[3], gaussianRepresentation[4].RegionColor, 0.0),
            new ControlPointModel(gaussianRepresentation[5].MeanIntensity - 0.5 * distances[4], gaussianRepresentation[5].RegionColor, 0.0),
            new ControlPointModel(gaussianRepresentation[5].MeanIntensity + 0.5 * distances[4], gaussianRepresentation[5].RegionColor, 0.0),
            new ControlPointModel(1, Color.FromArgb(0, 0, 0, 0), 0.0),
            new ControlPointModel(1, Color.FromArgb(0, 0, 0, 0), 0.0),
        };

        return new TransferFunctionModel(transferFunctionTitle, controlPoints);
    }

    /// <summary>
    /// modifies the gaussian representation (means) of the transfer function according to material parameters
    /// </summary>
    /// <param name="gaussianRepresentation">volume default (FENTERIX / OWSL) gaussian representation</param>
    /// <param name="materialParameters">a list of material info from dicom</param>
    /// <param name="volumeMaxValue">the volume maximum value</param>
    /// <returns>a list of RegionDefintion, representing the material-driven gaussian representation</returns>
    public static IList<RegionDefinition> ApplyMaterialParameters(IList<RegionDefinition> gaussianRepresentation, IList<IMaterialInformation> materialParameters, ushort volumeMaxValue)
    {
        IList<RegionDefinition> newRegionDefinitions = new List<RegionDefinition>();
        foreach (RegionDefinition originalRegionDef in gaussianRepresentation)
        {
            // Copies each region so that the caller's list and its RegionDefinition objects are
            // left unchanged by the edits below.
            RegionDefinition newRegionDefinition = new RegionDefinition(originalRegionDef.RegionsEnum, originalRegionDef.MeanIntensity, originalRegionDef.RegionColor);
            newRegionDefinitions.Add(newRegionDefinition);
        }

        // Picks the first entry whose 50 keV attenuation is within 0.01 of 0.2269. If none
        // matches, the unmodified copy of the default regions is returned.
        IMaterialInformation boneParams = materialParameters.FirstOrDefault(param => Almost(param.AttenuationAt50KeV, 0.2269));
        if (boneParams == null)
        {
            return newRegionDefinitions;
        }
        // Both means are fractions of volumeMaxValue, and a zero max gives infinite or NaN means
        // rather than an exception. Example with max 4095 and Mean 1000: airMean = 0.2442, and
        // boneMean = 0.2442 + 0.5 * 800 / 4095 = 0.3419.
        double airMean = (double)boneParams.Mean / volumeMaxValue;
        double boneMean = airMean + 0.5 * ((1800.0 - boneParams.Mean) / volumeMaxValue);
        double musclesRatio = 0.157;
        double brainRatio = 0.212;
        double fatRatio = 0.335;
        double waterRatio = 0.294;
        double[] ratios = { musclesRatio, brainRatio, fatRatio, waterRatio };
        // Half of airMean is stored because ConvertToSmoothedBoxTransferFunction doubles the air
        // mean, which puts the rebuilt air box edge exactly at airMean.
        newRegionDefinitions[0].MeanIntensity = airMean / 2; //the original volume TF air is invisible
        newRegionDefinitions[0].RegionColor = new Color { A = 0, R = 153, G = 217, B = 234 }; //slided blue
        newRegionDefinitions[1].MeanIntensity = boneMean;
        // Region 1 keeps its RGB, but its alpha is set to 0.
        newRegionDefinitions[1].RegionColor = new Color { A = 0, R = newRegionDefinitions[1].RegionColor.R, G = newRegionDefinitions[1].RegionColor.G, B = newRegionDefinitions[1].RegionColor.B };
        // The space above air2Ratio, one region thickness past the bone mean, is shared by regions
        // 2 to 5 in the fixed ratios, laid end to end. Continuing the example: thickness 0.0977,
        // air2Ratio 0.4396, remainder 0.5604. Region 2 gets 0.157 * 0.5604 = 0.0880 and mean
        // 0.4396 + 0.0440 = 0.4836. The ratios add to 0.998, so the last region ends at about
        // 0.9989.
        double regionThickness = boneMean - airMean;
        double air2Ratio = newRegionDefinitions[1].MeanIntensity + regionThickness;
        double rgb300Ratio = 1 - air2Ratio;
        double sum = air2Ratio;
        // Indices 2 to 5 map to ratios 0 to 3, and the input must hold at least six regions.
        for (int index = 2; index < 6; index++)
        {
            double regionRatio = ratios[index - 2] * rgb300Ratio;
            newRegionDefinitions[index].MeanIntensity = sum + regionRatio / 2;
            sum += regionRatio;
        }

        return newRegionDefinitions;
    }

    /// <summary>
    /// Builds the material-driven table by running the default through gaussian conversion,
    /// material adjustment and box rebuilding. The max value is 2^DataBitsPerVoxel - 1, e.g. 4095
    /// for 12 bits, and fits the ushort only up to 16 bits. A material list with no matching entry
    /// still goes through the round trip and returns the default boxes under the title given here.
    /// </summary>
    public static TransferFunctionModel CreateTransferFunctionForMaterialParams(IVolumeModel volume)
    {
        TransferFunctionModel originalTransferFunction = CreateOriginalTransferFunction();
        if (volume != null)
        {
            if (volume.MaterialInformation != null)
            {
                return ConvertToSmoothedBoxTransferFunction(ApplyMaterialParameters(ConvertToGaussianRepresentation(originalTransferFunction), volume.MaterialInformation, (ushort)(Math.Pow(2, volume.DataBitsPerVoxel) - 1)),
                "OPS / OPSL");
            }
        }

        // A null volume or a null MaterialInformation gets the unconverted default.
        return originalTransferFunction;
    }

    /// <summary>
    /// creates an array with region boundaries for a given transfer function
    /// </summary>
    /// <param name="transferFunction">transfer function which control points are used to create region boundaires</param>
    /// <returns>an array with region boundaries</returns>
    public static double[] CalcRegionBoundsForTF (TransferFunctionModel transferFunction)
    {
        // Bound 0 is 0 and bound 1 is the air box edge. For region k, bound k+1 is its mean minus
        // its width, i.e. half a width left of its left edge. Default region 1: 0.42897 - 0.04828
        // = 0.38069, equal to bound 1. Bound 6 is clipped to 1, and bound 7 is always 1. The
        // transfer function needs at least 12 control points.
        double[] regionBounds = new double[8];
        regionBounds[0] = 0;        
        double leftBound = transferFunction.ControlPoints[1].Value;
        regionBounds[1] = leftBound;        
        for (int i = 1; i < 6; i++)
        {
            int regionLeftIndex = 2 * i;
            int regionRightIndex = regionLeftIndex + 1;
            double regionLeft = transferFunction.ControlPoints[regionLeftIndex].Value;
            double regionRight = transferFunction.ControlPoints[regionRightIndex].Value;
            var regionMean = (regionLeft + regionRight) / 2.0;
            var regionWidth = regionRight - regionLeft;
            regionBounds[i + 1] = regionMean - regionWidth;
        }
        regionBounds[6] = Math.Min(regionBounds[6], 1);
        regionBounds[7] = 1;
        return regionBounds;
    }

    /// <summary>
    /// The default table has fourteen points: a transparent air box from 0, five coloured boxes as
    /// left and right pairs sharing a colour, and two transparent points at 1. Its title comes from
    /// the resources.
    /// </summary>
    private static TransferFunctionModel CreateOriginalTransferFunction() =>
        new(
            BasicResources.DefaultTransferFunction, 
            new []
            {                
                new ControlPointModel(0.0,                   Color.FromArgb(0,   0,     0,   0), 0.0),
                new ControlPointModel(0.38068965517241377,   Color.FromArgb(0,   0,     0,   0), 0.0),
                new ControlPointModel(0.4048275862068966,    Color.FromArgb(19,  205, 142, 111), 0.0),
                new ControlPointModel(0.4531034482758621,    Color.FromArgb(19,  205, 142, 111), 0.0),
                new ControlPointModel(0.5186206896551724,    Color.FromArgb(87,  172, 143, 104), 0.0),
                new ControlPointModel(0.6013793103448276,    Color.FromArgb(87,  172, 143, 104), 0.0),
                new ControlPointModel(0.6565517241379311,    Color.FromArgb(118, 130, 127, 127), 0.0),
                new ControlPointModel(0.6841379310344827,    Color.FromArgb(118, 130, 127, 127), 0.0),
                new ControlPointModel(0.7279310344827586,    Color.FromArgb(134, 240, 240, 240), 0.0),
                new ControlPointModel(0.7879310344827586,    Color.FromArgb(134, 240, 240, 240), 0.0),
                new ControlPointModel(0.863448275862069,     Color.FromArgb(174, 247, 247, 247), 0.0),
                new ControlPointModel(0.9544827586206897,    Color.FromArgb(174, 247, 247, 247), 0.0),
                new ControlPointModel(1.0,                   Color.FromArgb(0,   0,     0,   0), 0.0),
                new ControlPointModel(1.0,                   Color.FromArgb(0,   0,     0,   0), 0.0),
            });

    /// <summary>
    /// Same layout as the default table with different edges and alphas, used for volumes flagged
    /// IsAxeosVolume.
    /// </summary>
    private static TransferFunctionModel CreateAxeosTransferFunction() =>
        new("Axeos",
            new []
            {                
                new ControlPointModel(0.0,                   Color.FromArgb(0,   0,     0,   0), 0.0),
                new ControlPointModel(0.397887323943662,     Color.FromArgb(0,   0,     0,   0), 0.0),
                new ControlPointModel(0.4102112676056338,    Color.FromArgb(39,  205, 142, 111), 0.0),
                new ControlPointModel(0.43485915492957744,   Color.FromArgb(39,  205, 142, 111), 0.0),
                new ControlPointModel(0.471537558685446,     Color.FromArgb(122, 172, 143, 104), 0.0),
                new ControlPointModel(0.5202464788732394,    Color.FromArgb(122, 172, 143, 104), 0.0),
                new ControlPointModel(0.5674882629107981,    Color.FromArgb(173, 130, 127, 127), 0.0),
                new ControlPointModel(0.6132629107981221,    Color.FromArgb(173, 130, 127, 127), 0.0),
                new ControlPointModel(0.6810446009389671,    Color.FromArgb(135, 240, 240, 240), 0.0),
                new ControlPointModel(0.7708333333333334,    Color.FromArgb(135, 240, 240, 240), 0.0),
                new ControlPointModel(0.8617957746478874,    Color.FromArgb(174, 247, 247, 247), 0.0),
                new ControlPointModel(0.9539319248826291,    Color.FromArgb(174, 247, 247, 247), 0.0),
                new ControlPointModel(1.0,                   Color.FromArgb(0,   0,     0,   0), 0.0),
                new ControlPointModel(1.0,                   Color.FromArgb(0,   0,     0,   0), 0.0),
            });

    /// <summary>
    /// The comparison is strict: x matches y only when their difference is below 0.01, so with y =
    /// 0.2269 only values strictly between 0.2169 and 0.2369 count.
    /// </summary>
    private static bool Almost(double x, double y)
    {
        const double threshold = 0.01;
        return Math.Abs(x - y) < threshold;
    }
}
