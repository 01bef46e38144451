/*
 * Checks that HelloWorldService.GetHelloWorld returns exactly this greeting string.
 */
using HelloWorldLibrary;
using Xunit;

namespace Tests
{
    public class HelloWorldServiceTests
    {
        [Fact]
        public void GetHelloWorld_ReturnsTheGreeting()
        {
            Assert.Equal("Hello World from DLL!", new HelloWorldService().GetHelloWorld());
        }
    }
}
