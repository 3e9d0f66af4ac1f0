/*
 * Adds a search attribute with ID 1300 to LS_Attribute, together with display names in six
 * LS_AttributeText rows. This only happens if no LS_Attribute row with its fixed ReplicationID
 * exists yet. FixIssue opens a DBA connection into the _dba field, which both private helpers use,
 * so they can only run between the open and the close in FixIssue. Any exception from the check or
 * the inserts is added to the shared error list rather than thrown, and the connection is closed
 * if it is still open. UpdateRequired gates the fix on the last-opened version compared against
 * 3.10.3.0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using Dial.Data.OleDatabases;

namespace Structure.FixTools
{
    internal class LumSearchAttributeAddDiameterFixer : IIssueFixer
    {
        private readonly List<ErrorItem> _errors;
        /// <summary>
        /// Set anew on each FixIssue call and shared with IsDiameterAttributeMissing and
        /// InsertDiameterAttribute, which expect it to be open.
        /// </summary>
        private DBA _dba;

        public LumSearchAttributeAddDiameterFixer(List<ErrorItem> errors)
        {
            _errors = errors;
        }

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            // An empty or nonexistent path returns quietly, without opening a connection or
            // recording an error.
            if (string.IsNullOrEmpty(pathToDatabaseToUpdate)
                || !System.IO.File.Exists(pathToDatabaseToUpdate))
            {
                return;
            }

            _dba = new DBA(pathToDatabaseToUpdate, false);
            try
            {
                _dba.OpenDBConnection();
                // After a first run, the inserted row with the fixed ReplicationID is found, so a
                // second run adds nothing.
                if (IsDiameterAttributeMissing())
                    InsertDiameterAttribute();
            }
            catch (Exception exception)
            {
                _errors.Add(new ErrorItem(exception,
                    $"Exception ocurred in {nameof(LumSearchAttributeAddDiameterFixer)}"));
            }
            finally
            {
                if (_dba.State == ConnectionState.Open)
                    _dba.CloseDBConnection();
            }
        }

        /// <summary>
        /// True when the query for the fixed ReplicationID returns no rows; one or more matching
        /// rows count as present.
        /// </summary>
        private bool IsDiameterAttributeMissing()
        {
            var strSQLAttributeExistQuery = "SELECT * FROM LS_Attribute WHERE ReplicationID = '9e40b171b6f840afa4bb35c3de401aa3'";
            var diameterAttributeTable =_dba.ExecuteDBQuery(strSQLAttributeExistQuery, null, false);

            return diameterAttributeTable.Rows.Count == 0;
        }
        private void InsertDiameterAttribute()
        {
            // The parameter names match the bracketed placeholders in the INSERT statement below.
            var attributes = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
            {
                new OleDatabaseCommandParameter("[attributeID:]",
                    OleDbType.Integer, 1300),
                new OleDatabaseCommandParameter("[attributeGroupID:]",
                    OleDbType.Integer, 74), //Dimensions
                new OleDatabaseCommandParameter("[replicationID:]",
                    OleDbType.LongVarChar, "9e40b171b6f840afa4bb35c3de401aa3"),
                new OleDatabaseCommandParameter("[internalName:]",
                    OleDbType.LongVarChar, "Diameter"),
                new OleDatabaseCommandParameter("[parentID:]",
                    OleDbType.Integer, 0),
                new OleDatabaseCommandParameter("[attributeType:]",
                    OleDbType.Integer, 1),
            };
            var sqlStringAttribute = "INSERT INTO LS_Attribute (AttributeID, AttributeGroupID, " +
                                     "ReplicationID, InternalName, ParentID, AttributeType) " +
                                     "VALUES ([attributeID:], [attributeGroupID:],[replicationID:], [internalName:], " +
                                     "[parentID:], [attributeType:])";

            // Each text row carries AttributeID 1300, tying it to the attribute row inserted
            // first, and differs only in its language ID and display name.
            var english = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
            {
                new OleDatabaseCommandParameter("[attributeID:]",
                    OleDbType.Integer, 1300),
                new OleDatabaseCommandParameter("[languageID:]",
                    OleDbType.Integer, 0), //English
                new OleDatabaseCommandParameter("[displayName:]",
                    OleDbType.LongVarChar, "Diameter"),
            };
            var german = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
            {
                new OleDatabaseCommandParameter("[attributeID:]",
                    OleDbType.Integer, 1300),
                new OleDatabaseCommandParameter("[languageID:]",
                    OleDbType.Integer, 1031), //German
                new OleDatabaseCommandParameter("[displayName:]",
                    OleDbType.LongVarChar, "Durchmesser"),
            };
            var french = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
            {
                new OleDatabaseCommandParameter("[attributeID:]",
                    OleDbType.Integer, 1300),
                new OleDatabaseCommandParameter("[languageID:]",
                    OleDbType.Integer, 2057), //English (United Kingdom)
                new OleDatabaseCommandParameter("[displayName:]",
                    OleDbType.LongVarChar, "Diameter"),
            };
            var italian = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
            {
                new OleDatabaseCommandParameter("[attributeID:]",
                    OleDbType.Integer, 1300),
                new OleDatabaseCommandParameter("[languageID:]",
                    OleDbType.Integer, 1040), //Italian
                new OleDatabaseCommandParameter("[displayName:]",
                    OleDbType.LongVarChar, "Diametro"),
            };
            var russian = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
            {
                new OleDatabaseCommandParameter("[attributeID:]",
                    OleDbType.Integer, 1300),
                new OleDatabaseCommandParameter("[languageID:]",
                    OleDbType.Integer, 1049), //Russian
                new OleDatabaseCommandParameter("[displayName:]",
                    OleDbType.LongVarChar, "диаметр"),
            };
            var turkish = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
            {
                new OleDatabaseCommandParameter("[attributeID:]",
                    OleDbType.Integer, 1300),
                new OleDatabaseCommandParameter("[languageID:]",
                    OleDbType.Integer, 1055), //Turkish
                new OleDatabaseCommandParameter("[displayName:]",
                    OleDbType.LongVarChar, "çap"),
            };
            // Shared by all six language inserts; only the parameter collection changes between
            // calls.
            var sqlStringAttributeText =
                "INSERT INTO LS_AttributeText (AttributeID, LanguageID, DisplayName) VALUES ([attributeID:], [languageID:], [displayName:])";

            // The attribute row is inserted before its texts. An exception in any statement skips
            // the remaining inserts and is recorded by the catch block in FixIssue.
            _dba.ExecuteDBNonQuery(sqlStringAttribute, attributes, false);
            _dba.ExecuteDBNonQuery(sqlStringAttributeText, english, false);
            _dba.ExecuteDBNonQuery(sqlStringAttributeText, german, false);
            _dba.ExecuteDBNonQuery(sqlStringAttributeText, french, false);
            _dba.ExecuteDBNonQuery(sqlStringAttributeText, italian, false);
            _dba.ExecuteDBNonQuery(sqlStringAttributeText, russian, false);
            _dba.ExecuteDBNonQuery(sqlStringAttributeText, turkish, false);
        }
        public bool UpdateRequired()
        {
            var diameterExistingSinceThisVersion =
                Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.10.3.0");

            return diameterExistingSinceThisVersion;
        }
    }
}
