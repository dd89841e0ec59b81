/*
 * Gathers the text and data for image reports from media frames: the one patient shared by a set
 * of frames, and per-frame items with title, dose area product, examination date, optional
 * findings and the image provider. Titles come from a small template language that GetImageTitle
 * parses character by character, calling ResolveVar for each placeholder. Regions in titles and in
 * findings are both localized through GetLocalizedRegions, using the site's dental chart setting.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Sidexis.Business.Common;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Business.Common.Reporting;

namespace Evvovik.Business.Reporting
{
	public class MediaFrameReportInfoProvider
	{
		private readonly IHipaaConfigurationGateway _hipaaConfiguartion;
		private readonly IMediaDescriptorNameResolver _hipaaConfigurationGateway;
		private readonly IFindingManager _findingManager;
		
		private readonly ISiteManager _siteManager;

        public MediaFrameReportInfoProvider(IHipaaConfigurationGateway hipaaConfiguartion,
			IMediaDescriptorNameResolver hipaaConfigurationGateway,
			IFindingManager findingManager,
			ISiteManager siteManager)					
		{
			_hipaaConfiguartion = hipaaConfiguartion;
			_hipaaConfigurationGateway = hipaaConfigurationGateway;
			_findingManager = findingManager;
			_siteManager = siteManager;
		}

		#region Reporting

        /// <summary>
        /// Throws when the frames belong to more than one patient Guid; an empty sequence passes a
        /// null patient along. The HIPAA configuration is read anew on every call.
        /// </summary>
        public ReportPatientInfo GetPatient(IEnumerable<IMediaFrameModel> frames, bool isPatientInfoAnonymized)
		{

			var patients = frames.Select(frame => frame.MediaRoot.RootNode.Patient).ToArray();
			if (patients.Select(it => it.Guid).Distinct().Count() > 1)
			{
				throw new FenterixAssertionFailedException("Multiple Patients are not allowed in one Workspace");
			}
			return new ReportPatientInfo(patients.FirstOrDefault(), isPatientInfoAnonymized, _hipaaConfiguartion.GetHipaaConfiguration());
		}

		public ImageReportInfoItem CreateReportItem(IMediaFrameModel frame, ImageProvider imageProvider, string titleFormat, bool findings)
		{
			// BuildFindings is an iterator, so the finding manager is queried only when something
			// enumerates the findings.
			var imageInfo = new ImageReportInfoItem(findings ? BuildFindings(frame) : Enumerable.Empty<FindingItem>())
			{
				Title = GetImageTitle(frame, titleFormat),
				DoseAreaProduct = frame.MediaRoot.GetValueOrDefault(i => i.AcquisitionInfo.General.GetValueOrDefault(x => x.ImageAreaDoseProduct)),
				ExaminationDate = frame.MediaRoot.GetValueOrDefault(i => i.CreationTimeStamp),
				ImageProvider = imageProvider
			};

			return imageInfo;
		}

		private IEnumerable<FindingItem> BuildFindings(IMediaFrameModel frame)
		{
			var findings = _findingManager.GetFindingsOfMedia(frame.MediaRoot);

			foreach (var finding in findings)
			{
				yield return new FindingItem
				{
					RegionList = string.Join(" ", GetLocalizedRegions(finding.ClassicRegions)),
					FindingText = finding.Description
				};
			}
		}


		/// <summary>
		/// Expands a title template: text in angle brackets names a variable, and a
		/// square-bracketed section is kept only if a variable inside it resolved to non-empty
		/// text, otherwise its literal text is dropped too. With "&lt;TITLE&gt;[
		/// (&lt;REGION&gt;)]", title "Pano" and no regions the result is "Pano"; with one region
		/// "17" it is "Pano (17)". A second '[' discards what the open section collected, and a
		/// placeholder or section still open at the end is lost.
		/// </summary>
		private string GetImageTitle(IMediaFrameModel mediaFrameModel, string format)
		{
			var inVar = false;
			var inOpt = false;
			// optVar collects the finished output, while optValue holds the pending text of the
			// open optional section.
			var optVar = "";
			var optValue = "";
			var curVar = "";
			var varFound = false;

			foreach (var ch in format)
			{
				if (ch == '<')
				{
					inVar = true;
					curVar = "";
					continue;
				}
				if (ch == '>')
				{
					inVar = false;
					var varVal = ResolveVar(mediaFrameModel, curVar);
					if (!string.IsNullOrEmpty(varVal))
					{
						if (inOpt)
						{
							varFound = true;
							optValue += varVal;
						}
						else
						{
							optVar += varVal;
						}
					}
					continue;
				}
				if (ch == '[')
				{
					inOpt = true;
					optValue = "";
					varFound = false;
					continue;
				}
				if (ch == ']')
				{
					inOpt = false;
					if (varFound)
					{
						optVar += optValue;
					}
					continue;
				}
				if (inVar)
				{
					curVar += ch;
					continue;
				}

				if (inOpt)
				{
					optValue += ch;
				}
				else
				{
					optVar += ch;
				}
			}

			return optVar;
		}

		/// <summary>
		/// Names match case-sensitively; an unknown name yields null, which GetImageTitle drops
		/// just like empty text.
		/// </summary>
		private string ResolveVar(IMediaFrameModel model, string name)
		{
			if (name == "DAP")
			{
				var dap = model.GetValueOrDefault(m => m.MediaRoot.EffectiveDap);
				var dapInfo = string.Empty;
				if (dap != null)
				{
					var dapValue = dap.Value * 100.0; // show value in cGy.
					// Formats with the resource template in the current UI culture; a missing DAP
					// yields empty text, so an optional section holding only <DAP> disappears.
					dapInfo = string.Format(CultureInfo.CurrentUICulture, Evvovik.Reporting.Resources.Properties.Resources.Template_DoseAreaProduct, dapValue);
				}

				return dapInfo;
			}

			if (name == "TITLE")
			{
				return model.GetValueOrDefault(i => i.Title);
			}
			if (name == "DATETIME")
			{
				return model.MediaRoot.GetValueOrDefault(i => i.CreationTimeStamp).ToString(CultureInfo.CurrentUICulture);
			}
			// medium name
			if (name == "TYPE")
			{
				return _hipaaConfigurationGateway.ShortName(model.MediaRoot.MediaDescriptor);
			}
			if (name == "VIEW")
			{
				return model.GetMFType().ToTextResource();
			}
			// Shows only the first region, with ",..." appended when there are more; two regions
			// give the first one followed by ",...".
			if (name == "REGION")
			{
				var list = GetLocalizedRegions(model.MediaRoot.ClassicRegions).ToList();
				if (list.Count == 1)
				{
					return list[0];
				}
				if (list.Count > 1)
				{
					return list[0] + ",...";
				}
				return "";
			}

			return null;
		}

		private IEnumerable<string> GetLocalizedRegions(IEnumerable<string> regions)
		{
			// Each stored region string is parsed with the site's FDI setting and replaced by its
			// localized tooth number.
			return regions.Select(it => VelnoLin.Business.Model.AnatomicRegion.AnatomicRegion.CreateFromString(it, _siteManager.IsDentalChartFDI).LocalizedToothNumber);
		}
		#endregion
	}
}
