/*
 * Supplies no applications: each call returns a new empty list and ignores the article.
 */
using System;
using System.Collections.Generic;

namespace Structure.LUMsearchManufFeatures.Features
{
    [Serializable]
    public class VoidApplicationImageProvider : IApplicationImageProvider
    {
        public List<Container.Application> GetApplications(Article articleReference)
        {
            return new List<Container.Application>();
        }
    }
}
