using System;
using HelloWorldLibrary;
using PDF;

// Prints the greeting and the app's name and version, then converts args[0] (.docx) to args[1] (.pdf).
Console.WriteLine(new HelloWorldService().GetHelloWorld());
Console.WriteLine($"{App.AppName} {App.Version}");
new WordToPdfConverter().ConvertToPdf(args[0], args[1]);
Console.WriteLine($"Wrote {args[1]}");
