namespace VelnoLin.Data.Management.File;

using Contracts;
using Infrastructure.Core.Assertions;
using Infrastructure.Core.Exceptions;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using System;
using Tools.Exceptions;
using Tools.Extensions.Media;

/// <summary> Provides for virtual path for different media bases. </summary>
public class VirtualStorageLocationProvider : IVirtualStorageLocationProvider
{
    /// <summary> Gets the virtal path for the specified <see cref="DtoBase"/>. </summary>
    /// <param name="dto">The media to get the virtal path.</param>
    /// <returns>The virtal path of the media.</returns>
    /// <exception cref="FenterixTypeMappingException">Thrown if the type of <paramref name="dto"/> is not handled.</exception>
    public string GetMediaVirtualStorageLocation(DtoBase dto)
    {
        Assertion.NotNull(variable: dto, paramName: nameof(dto));

        // Pattern order matters only if these DTO types overlap; the first matching case wins, so
        // a more derived type must stay above its base.
        switch (dto)
        {
            case MediaBaseDto mediaBaseDto:
                return GetFilePath(mediaBaseDto: mediaBaseDto);
            case PatientDto patientDto:
                return GetPatientImageFilePath(patientDto: patientDto);
            case FindingDto findingDto:
                return GetFindingImageFilePath(findingDto: findingDto);
            default:
                // Any DtoBase subtype not listed here fails at run time rather than at compile
                // time, so new media DTOs need their own case.
                throw new FenterixTypeMappingException(message: $"Type {dto} is unknown for getting virtual path.");
        }
    }

    /// <summary> Gets the virtal path for the specified <see cref="PatientDto"/>. </summary>
    /// <param name="patientDto">The media to get the virtal path for.</param>
    /// <returns>The virtal path of the media.</returns>
    public string GetPatientVirtualStorageLocation(PatientDto patientDto)
    {
        return VirtualStorageLocationBuilder.BuildPatientPath(patientKey: patientDto.Key);
    }

    /// <summary> Gets the virtal path for the specified <see cref="PatientCompactDto"/>. </summary>
    /// <param name="patientDto">The media to get the virtal path for.</param>
    /// <returns>The virtal path of the media.</returns>
    public string GetPatientVirtualStorageLocation(PatientCompactDto patientDto)
    {
        return VirtualStorageLocationBuilder.BuildPatientPath(patientKey: patientDto.Key);
    }

    /// <summary> Gets the filepath for the specified <see cref="MediaBaseDto"/>. </summary>
    /// <param name="mediaBaseDto">The media to get the file path.</param>
    /// <returns>The filepath of the media.</returns>
    private static string GetFilePath(MediaBaseDto mediaBaseDto)
    {
        Assertion.NotNull(variable: mediaBaseDto, expression: () => mediaBaseDto);

        // A stored FilePath always wins; a path is built from keys only when none is stored, and
        // an empty string counts as none.
        if (string.IsNullOrEmpty(value: mediaBaseDto.FilePath))
        {
            int? patientKey = mediaBaseDto.PatientKey;

            // Building a path needs the patient key, so media with no stored path and no patient
            // cannot be resolved and is rejected instead of defaulting to key 0.
            if (patientKey == null)
            {
                throw new FenterixInvalidValueException(name: nameof(mediaBaseDto.PatientKey), faultedValue: null);
            }

            // GetValueOrDefault cannot yield the default here because the null case was rejected
            // above.
            return VirtualStorageLocationBuilder.BuildMediaBaseFilePath(mediaBaseKey: mediaBaseDto.Key,
                                                                        mediaCategory: mediaBaseDto.Descriptor.Category,
                                                                        patientKey: patientKey.GetValueOrDefault());
        }

        return mediaBaseDto.FilePath;
    }

    /// <summary> Gets the file path for the specified <see cref="MediaBaseDto"/>. </summary>
    /// <param name="mediaBaseDto">The media to get the file path.</param>
    /// <returns>The file path of the media.</returns>
    private static string GetMediaFileName(MediaBaseDto mediaBaseDto)
    {
        return VirtualStorageLocationBuilder.BuildMediaBaseFileName(mediaBaseKey: mediaBaseDto.Key,
                                                                    mediaCategory: mediaBaseDto.Descriptor.Category);
    }

    /// <summary> Builds the snapshotpath, based on the given media and text. </summary>
    /// <param name="mediaBaseDto">The DTO used to generate the snapshoot path, including the filepath.</param>
    /// <returns>Returns the generated snapshootpath based on the given media and text.</returns>
    private static string BuildSnapshotPath(MediaBaseDto mediaBaseDto)
    {
        return VirtualStorageLocationBuilder.BuildMediaBaseSnapshotPath(mediaFilePath: mediaBaseDto.FilePath);
    }

    /// <summary> Gets the filepath for the specified <see cref="PatientDto"/>. </summary>
    /// <param name="patientDto">The media to get the file path.</param>
    /// <returns>The stored picture path of the patient, or a built path if none is stored.</returns>
    private static string GetPatientImageFilePath(PatientDto patientDto)
    {
        Assertion.NotNull(variable: patientDto, paramName: nameof(patientDto));
        
        // The built path uses the last name as file name, so it changes if the last name changes
        // while no picture path is stored.
        if (string.IsNullOrEmpty(value: patientDto.PicturePath))
        {
            return VirtualStorageLocationBuilder.BuildPatientImageFilePath(patientKey: patientDto.Key,
                                                                           patientLastName: patientDto.LastName);
        }

        return patientDto.PicturePath;
    }

    /// <summary> Gets the file path for the specified <see cref="FindingDto"/>. </summary>
    /// <param name="findingDto">The finding to get the file path.</param>
    /// <returns>The stored image path of the finding, or a built path if none is stored.</returns>
    public static string GetFindingImageFilePath(FindingDto findingDto)
    {
        Assertion.NotNull(variable: findingDto, paramName: nameof(findingDto));
        
        // Same rule as for media: a stored image path is returned unchanged and only an empty one
        // is replaced by a built path.
        if (!string.IsNullOrEmpty(value: findingDto.ImageFilePath))
        {
            return findingDto.ImageFilePath;
        }

        // The finding key is passed as the media base key, and PatientId as the patient key.
        return VirtualStorageLocationBuilder.BuildFindingImageFilePath(findingKey: findingDto.Key,
                                                                       patientKey: findingDto.PatientId);
    }
}
