/*
 * Equipment is a luminaire geometry node. Its lamp count, load, power and factor values are stored
 * as dial-defined info entries through the inherited info helpers, and each getter supplies its
 * own default when no entry exists. Instances sort by SortNo, and SortNo 0 marks the default
 * entry. The photometry file sits in the inherited Files list and is found by its LDT subtype.
 * Check and CreateHash both work only from NoLamps and TotalLoad.
 */
using System;
using Dial.Security.Cryptography;

namespace Structure
{
    [Serializable]
    public class Equipment : Geometry, IComparable<Equipment>
    {
        /// <summary>
        /// Orders by SortNo ascending, so the default entry (SortNo 0) comes before positive
        /// numbers. Other must be non-null, because its SortNo is read directly.
        /// </summary>
        public int CompareTo(Equipment other)
        {
            return SortNo.CompareTo(other.SortNo);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // The EBLF suffix appears only when the factor differs from 1 by more than 1E-05. For
            // example, 2 lamps, 58 W and factor 0.5 give "2x Lamp (58W) (EBLF: 0.500)". With no
            // factor stored, the default is 1 and the result is "2x Lamp (58W)".
            if (Math.Abs(EmergencyBallastLumenFactor - 1) > 1E-05)
                return NoLamps + "x Lamp (" + TotalLoad + "W)" + " (EBLF: " + EmergencyBallastLumenFactor.ToString("0.000") + ")";
            return NoLamps + "x Lamp (" + TotalLoad + "W)";
        }

        public bool IsDefault => SortNo == 0;

        /// <summary>
        /// Replaces the first non-null LDT-tagged entry in Files, or appends when there is none. A
        /// null value with no slot adds nothing. The file is stored without retagging, so
        /// PhotometryFile finds it again only if its NodeSubType is already LDT.
        /// </summary>
        private void SetPhotometryFile(File photometryFile)
        {
            var added = false;
            for (var I = 0; I < Files.Count; I++)
                if (Files[I] != null && Files[I].NodeSubType == (int)StructureEnums.FileSubTypes.LDT)
                {
                    Files[I] = photometryFile;
                    added = true;
                    break;
                }
            if (!added && photometryFile != null)
                Files.Add(photometryFile);
        }

        private void SetLampCanOverridePhotometry(bool lampCanOverridePhotometry)
        {
            // The info store holds numbers, so the flag is written as 1 or 0. The
            // LampCanOverridePhotometry getter turns it back into a bool by comparing with 1.
            var helpvar = 0;
            if (lampCanOverridePhotometry)
                helpvar = 1;
            SetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_LAMPCANOVERRIDEPHOTOMETRY, helpvar);
        }

        private void SetFluxCorrectionFactor(double correctionFactor)
        {
            SetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_FLUXCORRECTIONFACTOR, correctionFactor);
        }

        private void SetChargingPower(double chargingPower)
        {
            SetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_PREPOWERUSE, chargingPower);
        }

        private void SetStandbyPower(double standbyPower)
        {
            SetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_POSTPOWERUSE, standbyPower);
        }

        private void SetTotalLoad(double totalLoad)
        {
            SetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_TOTALLOAD, totalLoad);
        }

        public double FluxCorrectionFactor
        {
            get
            {
                // Defaults to 1 when no entry exists, which leaves flux unscaled.
                var value = GetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_FLUXCORRECTIONFACTOR, 1d);
                return value;
            }
            set
            {
                SetFluxCorrectionFactor(value);
            }
        }

        public double EmergencyBallastLumenFactor
        {
            get
            {
                // The default of 1 also keeps the EBLF suffix out of ToString.
                var value = GetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_EMERGENCY_BALLAST_LUMEN_FACTOR, 1d);
                return value;
            }
            set
            {
                SetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_EMERGENCY_BALLAST_LUMEN_FACTOR, value);
            }
        }

        public double StandbyPower
        {
            get
            {
                // Standby power is kept under the POSTPOWERUSE info type and defaults to 0.
                var value = GetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_POSTPOWERUSE, 0d);
                return value;
            }
            set
            {
                SetStandbyPower(value);
            }
        }

        public double ChargingPower
        {
            get
            {
                // Charging power is kept under the PREPOWERUSE info type and defaults to 0.
                var value = GetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_PREPOWERUSE, 0d);
                return value;
            }
            set
            {
                SetChargingPower(value);
            }
        }

        public int NoLamps
        {
            get
            {
                // The stored value is a double, and the cast truncates toward zero, so 2.9 reads
                // back as 2.
                var value = (int)GetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_NOOFBULBS, 0d);
                return value;
            }
            set
            {
                SetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_NOOFBULBS, value);
            }
        }

        public bool LampCanOverridePhotometry
        {
            get
            {
                // Convert.ToInt32 rounds to the nearest even integer, so 1.4 or 0.6 read as true
                // and 0.5 reads as false. Only a result of exactly 1 counts as true.
                var value = Convert.ToInt32(GetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_LAMPCANOVERRIDEPHOTOMETRY, 0d));
                return value == 1;
            }
            set
            {
                SetLampCanOverridePhotometry(value);
            }
        }

        public string Position
        {
            get { return GetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_POSITION, string.Empty); }
            set { SetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_POSITION, value); }
        }

        public double TotalLoad
        {
            get
            {
                var value = GetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_TOTALLOAD, 0d);
                return value;
            }
            set
            {
                SetTotalLoad(value);
            }
        }

        public File PhotometryFile
        {
            get
            {
                // Returns the first non-null file tagged LDT, or null when there is none.
                foreach (var file in Files)
                    if (file != null && file.NodeSubType == (int)StructureEnums.FileSubTypes.LDT)
                        return file;
                return null;
            }
            set
            {
                SetPhotometryFile(value);
            }
        }

        public int StandardLampID
        {
            get
            {
                // Returns -1 when no reference lamp has been stored.
                var value = Convert.ToInt32(GetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_REFERENCE_LAMP_ID, -1d));
                return value;
            }
            set
            {
                SetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_REFERENCE_LAMP_ID, value);
            }
        }

        public Equipment()
        {
            // Unlike the base Geometry constructor, this also sets the Luminaire subtype.
            NodeType = Convert.ToInt32(StructureEnums.NodeTypes.Geometry);
            NodeSubType = Convert.ToInt32(StructureEnums.GeometrySubTypes.Luminaire);
        }

        public Equipment(int id, int noLamps, double totalLoad)
        {
            ID = id;
            NodeType = Convert.ToInt32(StructureEnums.NodeTypes.Geometry);
            NodeSubType = Convert.ToInt32(StructureEnums.GeometrySubTypes.Luminaire);
            // Both values go through the property setters, so they land in the info list rather
            // than in fields.
            NoLamps = noLamps;
            TotalLoad = totalLoad;
        }

        public bool Check()
        {
            // Both values must be strictly positive. Zero lamps or a zero load fail the check.
            return TotalLoad > 0 && NoLamps > 0;
        }

        public string CreateHash()
        {
            // An int plus a string concatenates, so 2 lamps at 58 W hash the text "258". TotalLoad
            // is formatted with the current culture.
            var hashValue = MD5Hash.ComputeHash(NoLamps + TotalLoad.ToString());
            return hashValue;
        }
    }
}
