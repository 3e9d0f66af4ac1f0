using System;
using System.Data;
using System.Data.OleDb;
using Dial.Data.OleDatabases;

namespace Structure.Repositories
{
    /// <summary>
    /// Reads and writes spectra. A spectrum is a row of the Spectrum table that nodes reach
    /// through the generic Link table, tagged with the Spectrum table ID.
    /// </summary>
    internal class SpectrumRepository : DataRepository
    {
        public SpectrumRepository(DBI.DBI dbi) : base(dbi) { }

        /// <summary>
        /// An unknown ID gives a spectrum with ID -1, which callers test to see whether the
        /// spectrum is stored yet.
        /// </summary>
        public Spectrum GetSpectrum(int spectrumID, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, spectrumID));

            DataTable result = ExecuteDBQuery("SELECT ID, Label, Content, Type FROM Spectrum WHERE ID=[ID:]", parameters, transaction);
            if (result.Rows.Count > 0)
            {
                return ReadSpectrum(result.Rows[0]);
            }

            return new Spectrum { ID = -1 };
        }

        /// <summary>
        /// The first spectrum linked to the node, or null when the node has none.
        /// </summary>
        public Spectrum GetSpectrumByNodeId(int nodeID, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID));
            parameters.Add(new OleDatabaseCommandParameter("TableNameID", OleDbType.Integer, (int)StructureEnums.TableNames.Spectrum));

            DataTable result = ExecuteDBQuery(
                "SELECT Spectrum.ID, Spectrum.Label, Spectrum.Content, Spectrum.Type FROM Link INNER JOIN Spectrum ON Link.ChildID = Spectrum.ID " +
                "WHERE Link.ParentID=[NodeID:] AND Link.ChildTableNameID=[TableNameID:] ORDER BY Link.SortNo", parameters, transaction);
            if (result.Rows.Count > 0)
            {
                return ReadSpectrum(result.Rows[0]);
            }

            return null;
        }

        /// <summary>
        /// Inserts the spectrum under its own ID. Returns whether exactly one row was written.
        /// </summary>
        public bool SaveSpectrum(Spectrum spectrum, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, spectrum.ID));
            parameters.Add(new OleDatabaseCommandParameter("Label", OleDbType.VarWChar, spectrum.Label));
            parameters.Add(new OleDatabaseCommandParameter("Content", OleDbType.VarWChar, spectrum.Content));
            parameters.Add(new OleDatabaseCommandParameter("Type", OleDbType.Integer, spectrum.Type));

            return ExecuteDBNonQuery("INSERT INTO Spectrum (ID, Label, Content, Type) VALUES ([ID:], [Label:], [Content:], [Type:])", parameters, transaction) == 1;
        }

        private static Spectrum ReadSpectrum(DataRow row)
        {
            return new Spectrum
            {
                ID = Convert.ToInt32(row["ID"]),
                Label = Convert.ToString(row["Label"]),
                Content = Convert.ToString(row["Content"]),
                Type = Convert.ToInt32(row["Type"])
            };
        }
    }
}
