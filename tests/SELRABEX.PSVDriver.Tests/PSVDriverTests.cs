using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SELRABEX;
using Xunit;

namespace PSVDriverTests
{
    public class TestLiveDriver : PSVLiveVideo
    {
        public static readonly Guid ID = new Guid("0E5B7C63-3B0B-4D0E-9D43-6B1F3C1A7E21");
        public TestLiveDriver() : base(ID, "test") { }
        public override Control CreateControl() { return null; }
        public override IEnumerable<object> Cameras { get { return new object[0]; } }
        public override IEnumerable<object> Archives { get { return new object[0]; } }
        public override void Open(Control c, object camera) { }
    }

    public class PSVDriverTests
    {
        [Fact]
        public void GetDriver_FindsTheLiveDriverOfADll()
        {
            string dll = typeof(TestLiveDriver).Assembly.Location;
            var live = PSVDriver.GetLiveVideoDriver(dll);
            Assert.Equal(typeof(TestLiveDriver).FullName, live.GetType().FullName);
            Assert.Same(live, PSVDriver.GetDriver(TestLiveDriver.ID, PSVSourceType.LiveVideo));
            Assert.Throws<EPSV>(() => PSVDriver.GetArchiveVideoDriver(dll));
        }
    }
}
