// Stand-in for the product's chat and worker programs, which are not in this repository: it prints
// its own file name and the folder it started in. The two committed .exe files are built from this
// file with Mono's compiler, once for each name:
//   mcs -out:TordaTra-Chat.exe StandIn.cs && mcs -out:TordaTra-Worker.exe StandIn.cs
using System;
using System.IO;
using System.Reflection;

static class StandIn
{
    static void Main()
    {
        Console.WriteLine(Path.GetFileName(Assembly.GetEntryAssembly().Location) + " started in " + Environment.CurrentDirectory);
    }
}
