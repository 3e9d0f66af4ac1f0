/*
 * Collects the distinct photometric files reachable from an article's data items. For each
 * light-emitting object it takes the surface's LDC file and, only when that exists, the photometry
 * files of its lamp data: the equipment, the lamp, and the last lamp geometry and last equipment
 * in each module channel. It then takes those of the optional lamp data after sorting that list.
 * Files are kept in first-seen order and de-duplicated with Contains. An exception ends the walk
 * and returns whatever was gathered up to that point.
 */
using System;
using System.Collections.Generic;
using Structure.LUMsearchManufFeatures.Core;
using StructureEnums;

namespace Structure.LUMsearchManufFeatures.Features
{
    [Serializable]
    public class PhotometricFilesProvider : IPhotometricFilesProvider
    {
        #region IPhotometricFilesProvider Members

        public List<File> GetFiles(Article articleReference)
        {
            return GetArticleLPhotometricFiles(articleReference);
        }

        private List<File> GetArticleLPhotometricFiles(Article articleReference)
        {
            var files = new List<File>();

            // The empty catch swallows every exception, so a failure partway through returns a
            // partial list rather than an error or an empty list.
            try
            {
                foreach (var dataItem in ULDEngine.GetDataItems(articleReference))
                {
                    foreach (var leo in dataItem.LEOList)
                    {
                        // Everything below, including lamp data and optionals, is skipped for an
                        // object that has no LDC file.
                        if (leo.LightEmittingSurface != null && leo.LightEmittingSurface.LDC != null)
                        {
                            // Contains uses File's own equality, so a file reached through several
                            // objects is listed once.
                            if (!files.Contains(leo.LightEmittingSurface.LDC))
                            {
                                files.Add(leo.LightEmittingSurface.LDC);
                            }

                            if (leo.LampData != null)
                            {
                                // Equipment files also need a non-null FileName, while lamp files
                                // below are taken without that check.
                                if (leo.LampData.Equip != null &&
                                    leo.LampData.Equip.PhotometryFile != null &&
                                    leo.LampData.Equip.PhotometryFile.FileName != null
                                    && !files.Contains(leo.LampData.Equip.PhotometryFile))
                                {
                                    files.Add(leo.LampData.Equip.PhotometryFile);
                                }

                                if (leo.LampData.Lamp != null &&
                                    leo.LampData.Lamp.PhotometryFile != null &&
                                    !files.Contains(leo.LampData.Lamp.PhotometryFile))
                                {
                                    files.Add(leo.LampData.Lamp.PhotometryFile);
                                }

                                if (leo.LampData.Module != null)
                                {
                                    foreach (var channel in leo.LampData.Module.Channels)
                                    {
                                        LampGeometry lampGeometry = null;
                                        Equipment equipment = null;

                                        // Only the last LampGeometry and the last Equipment in a
                                        // channel are kept. For example, geometries [LampGeometry
                                        // A, Equipment E, LampGeometry B] give B and E.
                                        foreach (var geometry in channel.Geometries)
                                        {
                                            var sourceAsLampGeometry = geometry as LampGeometry;
                                            var sourceAsGeometryLampEquipment = geometry as Equipment;

                                            if (sourceAsLampGeometry != null)
                                            {
                                                lampGeometry = sourceAsLampGeometry;
                                            }

                                            if (sourceAsGeometryLampEquipment != null)
                                            {
                                                equipment = sourceAsGeometryLampEquipment;
                                            }
                                        }

                                        // Within each channel, the lamp geometry's file is added
                                        // before the equipment's file.
                                        if (lampGeometry != null && lampGeometry.PhotometryFile != null
                                            && !files.Contains(lampGeometry.PhotometryFile))
                                        {
                                            files.Add(lampGeometry.PhotometryFile);
                                        }

                                        if (equipment != null && equipment.PhotometryFile != null &&
                                            !files.Contains(equipment.PhotometryFile))
                                        {
                                            files.Add(equipment.PhotometryFile);
                                        }
                                    }
                                }
                            }

                            if (leo.LampDataOptionals != null && leo.LampDataOptionals.Count > 0)
                            {
                                // Sort reorders the object's own list in place using the element
                                // type's ordering. Optional files are added in that order, and the
                                // object keeps the sorted list afterwards.
                                leo.LampDataOptionals.Sort();
                                foreach (var lampData in leo.LampDataOptionals)
                                {
                                    if (lampData.Equip != null && lampData.Equip.PhotometryFile != null &&
                                        lampData.Equip.PhotometryFile.FileName != null
                                        && !files.Contains(lampData.Equip.PhotometryFile))
                                    {
                                        files.Add(lampData.Equip.PhotometryFile);
                                    }

                                    if (lampData.Lamp != null && lampData.Lamp.PhotometryFile != null &&
                                        !files.Contains(lampData.Lamp.PhotometryFile))
                                    {
                                        files.Add(lampData.Lamp.PhotometryFile);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            { }
            return files;
        }

        #endregion
    }
}
