/*
 * Gathers the article's IES files from its whole geometry tree. GetFiles combines the files of the
 * article, its geometries, its geometry optionals, its geometry combis and its combi optionals.
 * The helpers recurse: combis call themselves and both optionals helpers, and combi optionals call
 * back into combis, until nested lists are empty. Filtering and FileComparer de-duplication run on
 * the combined sequence, and any exception yields an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Structure.LUMsearchManufFeatures.Features
{
    [Serializable]
  public class RealDataPhotometricFilesProvider : IPhotometricFilesProvider
    {
        #region IPhotometricFilesProvider Members

        public List<File> GetFiles(Article articleReference)
        {
            try
            {
                IEnumerable<File> articleFilesOfArticle = articleReference.Files;
                IEnumerable<File> optionalGeometryArticleFiles = articleReference.Geometries.SelectMany(geometry => geometry.Files);
                
                IEnumerable<File> optionalArticleGeometryOptionalsFiles = GetFilesFromGeometryOptionals(articleReference.GeometryOptionals);
                IEnumerable<File> articleGeometryCombiFiles = GetFilesFromGeometryCombis(articleReference.GeometryCombis);
                IEnumerable<File> optionalGeometryCombiOptionalFiles = GetFilesGeometryCombiOptionals(articleReference.GeometryCombiOptionals);

                // The LINQ chain is deferred, so the tree is walked only at ToList, inside the
                // try, and an exception anywhere, such as from a null list, becomes an empty
                // result. Union already drops repeats by default equality. Where keeps files whose
                // FileCategory equals the value of FileSubType.IESFile, and Distinct then removes
                // files that FileComparer treats as equal.
                return
                    articleFilesOfArticle
                    .Union(optionalGeometryArticleFiles)
                    .Union(optionalArticleGeometryOptionalsFiles)
                    .Union(articleGeometryCombiFiles)
                    .Union(optionalGeometryCombiOptionalFiles)
                    .Where(file => file.FileCategory == (int) StructureEnums.FileSubType.IESFile)
                    .Distinct(new FileComparer())
                    .ToList();
            }
            catch {
                return new List<File>();
            }
        }

        /// <summary>
        /// Returns the files on each optional plus the files on that optional's geometries.
        /// </summary>
        private IEnumerable<File> GetFilesFromGeometryOptionals(List<GeometryOptional> geometryOptional)
        {
        var filesFromGeometryOptionalFiles = geometryOptional.SelectMany(optional => optional.Files);
        var fileFromGeometryOptionalToGeometrieFiles =
                geometryOptional.SelectMany(optional =>
                    optional.Geometries.SelectMany(geometry => geometry.Files));

            return filesFromGeometryOptionalFiles
                .Union(fileFromGeometryOptionalToGeometrieFiles);
        }

        /// <summary>
        /// Besides each combi's own files and its geometries' files, this recurses into nested
        /// combis and into each combi's optionals and combi optionals. The depth follows the data
        /// and stops at empty lists.
        /// </summary>
        private IEnumerable<File> GetFilesFromGeometryCombis(List<GeometryCombi> geometryCombis)
        {
            var filesFromGeometryCombiFiles = geometryCombis.SelectMany(combi => combi.Files);
            var filesFromGeometryCombiGeometryFiles =
                geometryCombis.SelectMany(combi => combi.Geometries.SelectMany(geometry => geometry.Files));
            var filesFromGeometryCombiGeometryCombiFiles =
                geometryCombis.SelectMany(combi => GetFilesFromGeometryCombis(combi.GeometryCombis));
            var filesFromGeometryCombiGeometryOptionalFiles =
                geometryCombis.SelectMany(combi => GetFilesFromGeometryOptionals(combi.GeometryOptionals));
            var filesFromGeometryCombiGeometryCombiOptionalFiles =
                geometryCombis.SelectMany(combi => GetFilesGeometryCombiOptionals(combi.GeometryCombiOptionals));

            return filesFromGeometryCombiFiles
                .Union(filesFromGeometryCombiGeometryFiles)
                .Union(filesFromGeometryCombiGeometryCombiFiles)
                .Union(filesFromGeometryCombiGeometryOptionalFiles)
                .Union(filesFromGeometryCombiGeometryCombiOptionalFiles);
        }

        /// <summary>
        /// Returns the files on each combi optional plus everything under its combis, reached by
        /// recursing through GetFilesFromGeometryCombis.
        /// </summary>
        private IEnumerable<File> GetFilesGeometryCombiOptionals(List<GeometryCombiOptional> geometryCombiOptionals)
        {
            var filesFromCombiOptionalFiles = geometryCombiOptionals.SelectMany(optional => optional.Files);
            var filesFromCombiOptionalGeometryCombi = geometryCombiOptionals.SelectMany(
                optional => GetFilesFromGeometryCombis(optional.GeometryCombis));

            return filesFromCombiOptionalFiles.Union(filesFromCombiOptionalGeometryCombi);
        }

        #endregion
    }
}
