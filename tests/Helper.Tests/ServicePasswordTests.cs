/*
 * Checks that the hourly service password stays the same within one hour, differs for another hour
 * and defaults to the current hour.
 */
using System;
using Xunit;

namespace Helper.Tests
{
    public class ServicePasswordTests
    {
        [Fact]
        public void SameWithinAnHourAndAnotherForAnotherHour()
        {
            string password = ServicePassword.GetTemporaryServicePassword("10");

            Assert.False(string.IsNullOrEmpty(password));
            Assert.Equal(password, ServicePassword.GetTemporaryServicePassword("10"));
            Assert.NotEqual(password, ServicePassword.GetTemporaryServicePassword("11"));
        }

        [Fact]
        public void NullHourGivesTheCurrentHours()
        {
            // The hour is unpadded here, as "9", but the method parses it to an int and pads it
            // back to "09" itself.
            string current = DateTime.Now.Hour.ToString();

            Assert.Equal(ServicePassword.GetTemporaryServicePassword(current), ServicePassword.GetTemporaryServicePassword(null));
        }
    }
}
