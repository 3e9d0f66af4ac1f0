/*
 * Extends the update record with a ToolSettings object created for each instance.
 */
using System;

// ReSharper disable once CheckNamespace
namespace Structure
{

    [Serializable]
    public class UpdateInformation2 : UpdateInformation
    {
        public ToolSettings ExtendedSettings = new ToolSettings();
    }
}
