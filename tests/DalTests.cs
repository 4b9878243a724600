/*
 * Checks that a DalDevice, built with a null argument or with none, opens and closes through
 * JtagInterfaceFactory, that closing null does not throw, and that GetInterfaceType throws
 * NotImplementedException.
 */
using System;
using Intel.GALDETRO.Services.Jtag;
using Xunit;

namespace Jtag.Tests
{
    public class DalTests
    {
        [Fact]
        public void DalDevice_opens_and_closes_through_the_factory()
        {
            DalDevice device = new DalDevice(null);

            device.Open();
            JtagInterfaceFactory.CloseInterface(device);
            JtagInterfaceFactory.CloseInterface(null);
        }

        [Fact]
        public void DalDevice_members_other_than_Open_and_Close_are_not_implemented()
        {
            Assert.Throws<NotImplementedException>(() => new DalDevice().GetInterfaceType());
        }
    }
}
