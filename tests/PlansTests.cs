using System;
using Plans.Infrastructure;
using Xunit;

namespace Tests
{
    public class PlansTests
    {
        [Fact]
        public void PlanAddressesNameTheServerAndCameraOfAnElement()
        {
            var pin = new Uri("domination://127.0.0.1:7000/channels/3/inputs/2", UriKind.RelativeOrAbsolute);
            Assert.Equal("127.0.0.1:7000", PlanUriParser.GetHost(pin));
            Assert.Equal(3, PlanUriParser.GetCameraId(pin));
            Assert.Equal(12, PlanUriParser.GetCameraId(new Uri("domination://127.0.0.1:7000/channels/12/", UriKind.RelativeOrAbsolute)));
        }
    }
}
