/*
 * Shared contract of the command-line and XML parsers yielding UpdateData.
 */
using System.Collections.Generic;

namespace Dial.Catalogues.Updater.Data
{
    interface IUpdateDataParser
    {
        IEnumerable<UpdateData> Parse();
    }
}
