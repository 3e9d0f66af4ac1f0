using System.Linq;

namespace Structure
{
    /// <summary>
    /// Extension helpers that act on Article graphs.
    /// </summary>
    public static class ArticleExtensions
    {
        /// <summary>
        /// Duplicates all lamps from absolute pictures in the article.
        /// This excludes lamps assigned to the article whose photometry is not absolute.
        /// Workaround that fixed a but in dialux combi therefor keep. 
        /// dba is used for saving the lamps.
        /// </summary>
        public static void DuplicateFakeLamps(this Article article, DBA dba)
        {
            // Collects absolute-photometry lamps nested three GeometryCombi levels deep. Only
            // combis that have children are entered, and non-lamp geometries are dropped by
            // OfType.
            var lampGeos = article.GeometryCombis.Where(gc => gc.GeometryCombis.Count > 0)
                                  .SelectMany(gc => gc.GeometryCombis)
                                  .SelectMany(gc => gc.GeometryCombis)
                                  .SelectMany(gc => gc.Geometries)
                                  .OfType<LampGeometry>()
                                  .Where(lampGeometry => lampGeometry.LampData != null && lampGeometry.LampData.IsAbsolutePhotometry)
                                  .ToList();

            // Same filter, applied one level shallower, at the second depth.
            var lampGeosSecondDepth = article.GeometryCombis.Where(gc => gc.GeometryCombis.Count > 0)
                                              .SelectMany(gc => gc.GeometryCombis)
                                              .SelectMany(gc => gc.Geometries)
                                              .OfType<LampGeometry>()
                                              .Where(lampGeometry => lampGeometry.LampData != null && lampGeometry.LampData.IsAbsolutePhotometry)
                                              .ToList();


            // Union drops duplicates by reference, so a lamp found at both depths is saved only
            // once.
            var allLampGeos = lampGeos.Union(lampGeosSecondDepth);

            foreach (var lampGeo in allLampGeos)
            {
                // save lamp with save shape-> forces duplication
                var newID = dba.SaveLamp(lampGeo, true);
                lampGeo.ID = newID;
            }
        }
    }
}
