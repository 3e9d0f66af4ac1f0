// Stands for the maker's luminaire file reader Dial.Dialux.LuminaireData.LuminaireDataTools: reads an
// LDT or IES file into the Eulumdat2 values the callers use (light output ratio in percent, the
// absolute-photometry marker, the luminaire's flux integrated from the intensity table).
using Dial.PhotometrySuite.Core;

namespace Dial.Dialux.LuminaireData.LuminaireDataTools
{
    public interface IEulumdat2
    {
        double Eta { get; set; }
        bool IsAbsolutePhotometry { get; set; }
        double TotalFlux { get; set; }
    }

    public class Eulumdat2Impl : IEulumdat2
    {
        public double Eta { get; set; }
        public bool IsAbsolutePhotometry { get; set; }
        public double TotalFlux { get; set; }
    }

    public static class LuminaireFileReader
    {
        public static void LoadLuminaireStream(byte[] fileContent, IEulumdat2 eulumdat)
        {
            var distribution = LightDistribution.Read(fileContent);
            eulumdat.Eta = distribution.Lor * 100;
            eulumdat.IsAbsolutePhotometry = distribution.IsAbsolute;
            eulumdat.TotalFlux = distribution.LuminaireFlux;
        }
    }
}
