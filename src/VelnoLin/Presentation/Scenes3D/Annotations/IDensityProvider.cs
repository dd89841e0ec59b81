/*
 * Declares what a density source offers: a luminosity range, whether its computation has finished,
 * a way to run an action once finished or ready, and pixel lookup by projection position.
 */
using System;
using System.Windows;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
	internal interface IDensityProvider
	{
		double MinLuminosity { get; }
		double MaxLuminosity { get; }
		bool IsComputationFinished { get; }

		void InvokeWhenComputationFinishedOrReady(Action del);
		void CleanupFinishedHandler(Action del);
		bool IsValidPosition(Point projectionPosition);
		Pixel GetPixelValue(Point projectionPosition);
	}
}
