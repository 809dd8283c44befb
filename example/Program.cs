/*
 * Command-line example that takes exactly four sequence arguments, loads the Algorithm3 parameter
 * tables, runs FreeEnergy on them and prints the resulting energies and structure strings.
 */
using System;
using TTEC;

if (args.Length != 4)
{
    Console.WriteLine("usage: dotnet run --project example -- ATAIL STEMLOOP SPACER TTAIL");
    return;
}
// The nine table loaders are called before FreeEnergy, in the same order the test constructor
// uses.
Algorithm3.setStackData();
Algorithm3.setTStackHData();
Algorithm3.setTStackIData();
Algorithm3.setLoopSizeData();
Algorithm3.setTriloopData();
Algorithm3.setTetraloopData();
Algorithm3.setInterior2x2Data();
Algorithm3.setInterior_1x2_Data();
Algorithm3.setDuplex_Data();
Algorithm3.FreeEnergy(args[0], args[1], args[2], args[3]);
// Results are read back from static members of Algorithm3 after the call.
Console.WriteLine("hairpinEnergy " + Algorithm3.hairpinEnergy);
Console.WriteLine("tsEnergy " + Algorithm3.tsEnergy);
Console.WriteLine("freeEnergy " + Algorithm3.freeEnergy);
Console.WriteLine("Structure " + Algorithm3.Structure);
Console.WriteLine("Full_Structure " + Algorithm3.Full_Structure);
