using System;
using System.Runtime.InteropServices;
using PS3Intrf;
using PSBase;
using Xunit;

namespace PSServerBase.Tests
{
    public class PSBaseTests
    {
        [Fact]
        public void Packet_RoleFieldsServeEventAndSource_OneOfEachRole()
        {
            var packet = new PSPacket();
            packet.Add("Code", "26", PSFieldType.Event);
            packet.Add("Cash", "7", PSFieldType.SourceID);
            packet.Add("Text", "abc");

            Assert.Equal(26, packet.Event);
            Assert.Equal(7, packet.SouceID);
            Assert.Throws<ArgumentException>(() => packet.Add("Other", 1, PSFieldType.Event));
        }

        [Fact]
        public void UnmanagedBuffer_CopiesBetweenPointers()
        {
            using (var src = PSAllocator.Unmanaged.Alloc(8))
            using (var dest = PSAllocator.Unmanaged.Alloc(8))
            {
                src.CopyFrom(0, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, 0, 8);
                dest.CopyFrom(2, src.Pointer, 4, 3);
                var result = new byte[3];
                dest.CopyTo(result, 0, 2, 3);
                Assert.Equal(new byte[] { 5, 6, 7 }, result);
            }
        }
    }
}
