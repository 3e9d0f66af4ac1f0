// Stands for the data interfaces of the maker's photometry library Dial.PhotometrySuite.Core: a parsed
// LDT or IES file, its light output ratio, the absolute-photometry marker and the correction of the
// intensity table of absolute photometry. The work is done by the shared LightDistribution.
using System;
using Dial.PhotometrySuite.Core.Interfaces.Legacy;
using Dial.PhotometrySuite.Import;

namespace Dial.PhotometrySuite.Core
{
    public interface IPhotometryData
    {
        double LightOutputRatio { get; }
        IChangeLightDistribution ChangeLightDistribution { get; }
        void ConvertFromRelativeToAbsolute();
    }

    public interface IChangeLightDistribution
    {
        /// <summary>True for absolute photometry whose flux integral differs from the lamp flux by more than the relative tolerance.</summary>
        bool DoesIdOmegaDifferFromLampFlux(double tolerance);

        /// <summary>Rescales the intensities of absolute photometry to the lamp flux; returns the ratio of flux integral to lamp flux after the correction.</summary>
        double CorrectITableInCaseOfAbsPhotometry(double tolerance);
    }

    internal class PhotometryData : IPhotometryData, IEulumdat, IChangeLightDistribution
    {
        private readonly LorReturnMode _lorReturnMode;

        public PhotometryData(LightDistribution distribution, LorReturnMode lorReturnMode)
        {
            Distribution = distribution;
            _lorReturnMode = lorReturnMode;
        }

        public LightDistribution Distribution { get; private set; }

        public IChangeLightDistribution ChangeLightDistribution
        {
            get { return this; }
        }

        public bool IsAbsolutePhotometry
        {
            get { return Distribution.IsAbsolute; }
        }

        /// <summary>Off: as the file header states it; otherwise from the flux integral. A factor, in percent for Multiply100.</summary>
        public double LightOutputRatio
        {
            get
            {
                var ratio = _lorReturnMode == LorReturnMode.Off ? Distribution.HeaderLor : Distribution.Lor;
                return _lorReturnMode == LorReturnMode.Multiply100 ? ratio * 100 : ratio;
            }
        }

        public void ConvertFromRelativeToAbsolute()
        {
            Distribution.MakeAbsolute();
        }

        public bool DoesIdOmegaDifferFromLampFlux(double tolerance)
        {
            return Distribution.IsAbsolute && Math.Abs(Distribution.Lor - 1) > tolerance;
        }

        public double CorrectITableInCaseOfAbsPhotometry(double tolerance)
        {
            if (DoesIdOmegaDifferFromLampFlux(tolerance))
            {
                Distribution.Scale(1 / Distribution.Lor);
            }
            return Distribution.Lor;
        }
    }
}

namespace Dial.PhotometrySuite.Core.Interfaces.Legacy
{
    public interface IEulumdat
    {
        bool IsAbsolutePhotometry { get; }
        double LightOutputRatio { get; }
    }
}

namespace Dial.PhotometrySuite.Core.Extensions
{
    public static class ObjectExtensions
    {
        public static bool EqualsNull(this object value)
        {
            return value == null;
        }
    }
}
