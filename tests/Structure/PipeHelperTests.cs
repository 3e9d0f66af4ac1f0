using System;
using System.Collections.Generic;
using System.Linq;
using Structure;
using Xunit;

namespace Tests.StructureData
{
    /// <summary>
    /// A named-pipe message is read back part by part.
    /// </summary>
    public class PipeHelperTests
    {
        [Fact]
        public void APartIsReadBackWithItsSubParts()
        {
            var entity = PipeHelper.CreatePart("Entity", 0, "Article", new List<byte[]> { PipeHelper.CreatePart("Name", 1031, "Leuchte") });
            // GetParts steps from part to part by the length, which there covers the sub-parts.
            BitConverter.GetBytes(entity.Length).CopyTo(entity, 0);
            var message = PipeHelper.CreateHeader(entity, 1, 1).Concat(entity).ToArray();

            var part = PipeHelper.GetParts(message).Single();

            Assert.Equal("Article", PipeHelper.GetString(message, part.ValueStartIndex, part.ValueLength));
            var subPart = part.SubParts.Single();
            Assert.Equal(new object[] { "Name", 1031 }, new object[] { subPart.PartName, subPart.Number });
            Assert.Equal("Leuchte", PipeHelper.GetString(message, subPart.ValueStartIndex, subPart.ValueLength));
        }
    }
}
