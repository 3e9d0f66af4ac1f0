/*
 * Fills in missing lamp color temperatures in a database by deriving them from each lamp's color
 * string. FixIssue first calls GetColorTemperaturesToWrite, which reads every lamp and builds a
 * map from LampData ID to kelvin. It then hands that map to WriteColorTemperaturesToDatabase,
 * which issues one UPDATE per entry inside a single transaction. Each phase opens and closes its
 * own DBA connection, and _pathToDatabase carries the path from FixIssue to both.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Structure.FixTools
{
    class LampColorTemperatureSetter : IIssueFixer
    {
        private readonly List<ErrorItem> _errors;
        private string _pathToDatabase;

        public LampColorTemperatureSetter(List<ErrorItem> errors)
        {
            _errors = errors;
        }

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            if (string.IsNullOrEmpty(pathToDatabaseToUpdate) || !System.IO.File.Exists(pathToDatabaseToUpdate))
            {
                return;
            }

            _pathToDatabase = pathToDatabaseToUpdate;

            var colorTemperaturesToWrite = GetColorTemperaturesToWrite();
            WriteColorTemperaturesToDatabase(colorTemperaturesToWrite);
        }

        public bool UpdateRequired()
        {
            if (!Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.1.0"))
            {
                return false;
            }
            return true;
        }

        private void WriteColorTemperaturesToDatabase(Dictionary<int, int> colorTemperaturesToWrite)
        {
            DBA dbAccess;
            // If the DBA cannot be constructed, the method returns without writing and without
            // recording an error.
            try
            {
                dbAccess = new DBA(_pathToDatabase, false);
            }
            catch
            {
                return;
            }

            try
            {
                dbAccess.OpenDBConnection();
                dbAccess.BeginTransaction();

                // Loops over the keys and looks each one up again; since the keys come from the
                // same dictionary, TryGetValue succeeds every time.
                foreach (var lampId in colorTemperaturesToWrite.Keys)
                {
                    int colorTemperature;
                    if (colorTemperaturesToWrite.TryGetValue(lampId, out colorTemperature))
                    {
                        // Both values are ints formatted into the SQL text; for example,
                        // temperature 4000 for ID 17 gives "UPDATE LampData SET ColorTemp = 4000
                        // WHERE ID=17;".
                        var query = string.Format("UPDATE LampData SET ColorTemp = {0} WHERE ID={1};", colorTemperature, lampId);
                        dbAccess.ExecuteDBNonQuery(query, null, true);
                    }
                }
            }
            catch (Exception)
            {
                // Any failing UPDATE rolls back all the updates, and the exception is not added to
                // _errors.
                dbAccess.RollBackTransaction();
            }
            finally
            {
                dbAccess.EndTransaction();
                if (dbAccess.State == ConnectionState.Open)
                {
                    dbAccess.CloseDBConnection();
                }
            }
        }

        private Dictionary<int, int> GetColorTemperaturesToWrite()
        {
            DBA dbAccess;
            var result = new Dictionary<int, int>();

            try
            {
                // Uses the one-argument DBA constructor, unlike the write phase, which passes
                // false.
                dbAccess = new DBA(_pathToDatabase);
            }
            catch
            {
                return result;
            }

            try
            {
                dbAccess.OpenDBConnection();
                var lampList = dbAccess.GetLampList(0, false, false);

                // Rows with a null Id are skipped.
                foreach (DataRow lampRow in lampList.Rows)
                {
                    if (lampRow["Id"] != DBNull.Value)
                    {
                        var nodeId = Convert.ToInt32(lampRow["Id"]);
                        var lampDataId = Convert.ToInt32(lampRow["LampDataID"]);
                        var colorTemp = string.Empty;
                        if (lampRow["ColorTemp"] != DBNull.Value)
                        {
                            colorTemp = Convert.ToString(lampRow["ColorTemp"]);
                        }

                        var lampGeom = dbAccess.GetLampUsingFileCache(nodeId, 0, false);
                        // Only lamps whose geometry yields a color at index 0 and whose ColorTemp
                        // is null or empty are considered, so an existing temperature is never
                        // overwritten.
                        if (lampGeom != null && !string.IsNullOrEmpty(lampGeom.GetLampColor(0)) && string.IsNullOrEmpty(colorTemp))
                        {
                            var colorCode = CleanLampColor(lampGeom.GetLampColor(0));

                            int numericLampCode = 0;

                            // Color strings that do not parse as an integer after cleaning are
                            // skipped.
                            if (int.TryParse(colorCode, out numericLampCode))
                            {
                                var colorTemperature = GetColorTemperatureFromLampColor(numericLampCode);
                                // Several lamp rows can share one LampDataID, and the first usable
                                // temperature is kept. -1 marks a code with no mapping.
                                if (!result.ContainsKey(lampDataId) && (colorTemperature != -1))
                                {
                                    result.Add(lampDataId, colorTemperature);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _errors.Add(new ErrorItem(ex, "Exception occured in LampColorTemperatureSetter."));
            }
            finally
            {
                if (dbAccess.State == ConnectionState.Open)
                {
                    dbAccess.CloseDBConnection();
                }
            }

            return result;
        }

        /// <summary>
        /// Maps a numeric code to kelvin. Values above 1000 are kept as they are (3000 stays 3000).
        /// Values from 901 to 999 become (code - 900) * 100, so 930 gives 3000 and 965 gives 6500.
        /// Exactly 1000, and anything from 900 down, gives -1.
        /// </summary>
        private int GetColorTemperatureFromLampColor(int lampColorNumeric)
        {
            var result = -1;
            if (lampColorNumeric > 1000)
            {
                result = lampColorNumeric;
            }

            if (lampColorNumeric < 1000 && lampColorNumeric > 900)
            {
                result = (lampColorNumeric - 900) * 100;
            }

            return result;
        }

        /// <summary>
        /// Strips unit letters and certain prefixes in the listed order, so "3000K" becomes "3000",
        /// "ww/930" becomes "930" and "2700/930K" becomes "930". "CW" is removed before "C" so that
        /// it goes as a whole.
        /// </summary>
        private string CleanLampColor(string lampColor)
        {
            return
                lampColor.Trim()
                    .Replace("K", "")
                    .Replace("ww/", "")
                    .Replace("WW/", "")
                    .Replace("k", "")
                    .Replace("2700/", "")
                    .Replace("3000/", "")
                    .Replace("3200/", "")
                    .Replace("CW", "")
                    .Replace("C", "")
                    .Replace("W/", "");
        }
    }
}
