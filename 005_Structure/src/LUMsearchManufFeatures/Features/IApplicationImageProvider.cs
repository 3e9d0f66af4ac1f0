/*
 * Supplies the application entries of an article, using the Application type from the Container
 * namespace.
 */
using System.Collections.Generic;
using Structure.LUMsearchManufFeatures.Container;

namespace Structure.LUMsearchManufFeatures.Features
{
    public interface IApplicationImageProvider : IFeatureDataProvider
    {
        List<Application> GetApplications(Article articleReference);
    }
}
