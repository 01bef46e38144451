namespace HelloWorldLibrary
{
    /// <summary>
    /// A simple test service class with basic functionality
    /// </summary>
    public class HelloWorldService
    {
        /// <summary>
        /// Returns a hello world message
        /// </summary>
        /// <returns>A greeting message</returns>
        public string GetHelloWorld()
        {
            // Fixed text with no inputs, so callers can check that the library loads and answers.
            return "Hello World from DLL!";
        }
    }
}
