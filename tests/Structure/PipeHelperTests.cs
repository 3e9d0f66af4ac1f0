/*
 * Checks that a message made of nested parts plus a header is split back into its parts by
 * PipeHelper.GetParts. Each value is then read from the whole message by the offsets GetParts
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Structure;
using Xunit;

namespace Tests.StructureData
{
    /// <summary>
    /// A named-pipe message built by the helpers is read back part by part.
    /// </summary>
    public class PipeHelperTests
    {
        [Fact]
        public void PartsAreReadBackInTurnWithTheirSubParts()
        {
            // The Entity part holds the string "Article" and two sub-parts: Name with number 1031
            // and a string, and Flux with a double.
            var entity = PipeHelper.CreatePart("Entity", 0, "Article", new List<byte[]> { PipeHelper.CreatePart("Name", 1031, "Leuchte"), PipeHelper.CreatePart("Flux", 0, 2000.0) });
            // The body is the Entity part followed by a top-level Count part holding the int 3.
            var body = entity.Concat(PipeHelper.CreatePart("Count", 0, 3)).ToArray();
            // CreateHeader is built from the finished body, so the body must be complete before
            // the header is made. The header then goes in front of the body.
            var message = PipeHelper.CreateHeader(body, 1, 2).Concat(body).ToArray();

            // GetParts takes the full message, header included, so ValueStartIndex is an offset
            // into message and not into body.
            var parts = PipeHelper.GetParts(message);

            Assert.Equal(new[] { "Entity", "Count" }, parts.Select(part => part.PartName));
            // The string value is read by its start offset and length, both taken from the parsed
            // part.
            Assert.Equal("Article", PipeHelper.GetString(message, parts[0].ValueStartIndex, parts[0].ValueLength));
            Assert.Equal(new[] { "Name", "Flux" }, parts[0].SubParts.Select(part => part.PartName));
            var subPart = parts[0].SubParts[0];
            Assert.Equal(1031, subPart.Number);
            Assert.Equal("Leuchte", PipeHelper.GetString(message, subPart.ValueStartIndex, subPart.ValueLength));
            // GetDouble and GetInt take only a start offset, because their values have a fixed
            // width.
            Assert.Equal(2000.0, PipeHelper.GetDouble(message, parts[0].SubParts[1].ValueStartIndex));
            Assert.Equal(3, PipeHelper.GetInt(message, parts[1].ValueStartIndex));
        }
    }
}
