/*
 * Tests three PSBase pieces: role fields of a PSPacket, copying through unmanaged buffers, and
 * TextLogger rotation, which must delete only the oldest of its own rotated copies.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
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
            // The value is the string "26", yet Event reads back the number 26.
            packet.Add("Code", "26", PSFieldType.Event);
            packet.Add("Cash", "7", PSFieldType.SourceID);
            packet.Add("Text", "abc");

            Assert.Equal(26, packet.Event);
            Assert.Equal(7, packet.SouceID);
            // A second field in the Event role is refused.
            Assert.Throws<ArgumentException>(() => packet.Add("Other", 1, PSFieldType.Event));
        }

        [Fact]
        public void UnmanagedBuffer_CopiesBetweenPointers()
        {
            using (var src = PSAllocator.Unmanaged.Alloc(8))
            using (var dest = PSAllocator.Unmanaged.Alloc(8))
            {
                src.CopyFrom(0, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, 0, 8);
                // Traced: src holds 1 to 8, three bytes from its offset 4 (5, 6, 7) go to dest at
                // offset 2, and they are read back from there.
                dest.CopyFrom(2, src.Pointer, 4, 3);
                var result = new byte[3];
                dest.CopyTo(result, 0, 2, 3);
                Assert.Equal(new byte[] { 5, 6, 7 }, result);
            }
        }

        /// <summary>
        /// A log past 30 MB is rotated; only its own rotated copies count toward the ten kept, the
        /// program's other files in its folder stay.
        /// </summary>
        [Fact]
        public void TextLogger_RotationKeepsOtherFilesOfTheFolder()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                var program = Path.Combine(dir, "PSServer3.exe");
                File.WriteAllText(program, "");
                // The program file is older than every copy, so a rotation that counted it would
                // delete it first.
                File.SetLastWriteTime(program, new DateTime(2020, 1, 1));
                for (int i = 0; i < 10; i++)
                {
                    // Ten copies, 01012020 to 01012029, dated 2021 to 2030: the number kept is
                    // already reached.
                    var copy = Path.Combine(dir, "0101202" + i + "_000000_PSServer3.log");
                    File.WriteAllText(copy, "");
                    File.SetLastWriteTime(copy, new DateTime(2021 + i, 1, 1));
                }
                var log = Path.Combine(dir, "PSServer3.log");
                using (var logger = new TextLogger(log, 0))
                {
                    // 31 lines of 1 MiB take the log past 30 MB; the loop below waits up to 10 s
                    // for the file to reach that size.
                    for (int i = 0; i < 31; i++)
                        logger.Log("test", new string('x', 1024 * 1024));
                    for (int i = 0; i < 100 && (!File.Exists(log) || new FileInfo(log).Length < 31 * 1024 * 1024); i++)
                        Thread.Sleep(100);
                    // This entry goes past the limit and starts rotation; the next loop waits up
                    // to 10 s for the oldest copy to go.
                    logger.Log("test", "after the limit");
                    for (int i = 0; i < 100 && File.Exists(Path.Combine(dir, "01012020_000000_PSServer3.log")); i++)
                        Thread.Sleep(100);
                }
                Assert.True(File.Exists(program));
                Assert.False(File.Exists(Path.Combine(dir, "01012020_000000_PSServer3.log")));
                Assert.Equal(10, Directory.GetFiles(dir, "*_PSServer3.log").Length);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
