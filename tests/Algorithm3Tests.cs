/*
 * xUnit tests that run Algorithm3.FreeEnergy on short stems and tails and compare hairpinEnergy,
 * tsEnergy, freeEnergy and the structure strings with hand-summed parameter values. xUnit builds a
 * new class instance per test, so the constructor reloads every table before each one.
 */
using Xunit;

namespace TTEC.Tests
{
    // One class, so the tests that share Algorithm3's static state never run in parallel.
    public class Algorithm3Tests
    {
        public Algorithm3Tests()
        {
            Algorithm3.setStackData();
            Algorithm3.setTStackHData();
            Algorithm3.setTStackIData();
            Algorithm3.setLoopSizeData();
            Algorithm3.setTriloopData();
            Algorithm3.setTetraloopData();
            Algorithm3.setInterior2x2Data();
            Algorithm3.setInterior_1x2_Data();
            Algorithm3.setDuplex_Data();
        }

        [Fact]
        public void StacksOnTetraloop()
        {
            Algorithm3.FreeEnergy("AA", "GGCGAAAGCC", "", "TT");
            // stacks GC/GC -3.3, GC/CG -3.4; hairpin 4: 5.6, CGAAAG -3.0, mismatch CG/GA -2.2
            Assert.Equal(-6.3, Algorithm3.hairpinEnergy, 6);
            // The three outer base pairs read as 1 and the four GAAA loop bases as 0.
            Assert.Equal("1110000111", Algorithm3.Structure);
            // Full_Structure pads the stem structure with one 0 per tail base, two for AA and two
            // for TT.
            Assert.Equal("00" + "1110000111" + "00", Algorithm3.Full_Structure);
            // U reads as T, so the CUUCGG tetraloop bonus -3.0 counts
            Algorithm3.FreeEnergy("", "GGACUUCGGUCC", "", "");
            Assert.Equal(-7.1, Algorithm3.hairpinEnergy, 6);
        }

        [Fact]
        public void OneByThreeInteriorLoop()
        {
            // GC/GC -3.3, GC/CG -3.4; 1x3 loop 1.7 + mismatches CG/AA 0, CG/AA 0; inner -6.3
            Algorithm3.FreeEnergy("", "GGCAGGCGAAAGCCAAAGCC", "", "");
            // Sum: -3.3 - 3.4 + 1.7 + 0 + 0 - 6.3 = -11.3.
            Assert.Equal(-11.3, Algorithm3.hairpinEnergy, 6);
            Assert.Equal("11101110000111000111", Algorithm3.Structure);
            // The mirrored loop, three A on the 5' side and one on the 3' side, must give the same
            // energy.
            Algorithm3.FreeEnergy("", "GGCAAAGGCGAAAGCCAGCC", "", "");
            Assert.Equal(-11.3, Algorithm3.hairpinEnergy, 6);
        }

        [Fact]
        public void OneBaseBulge()
        {
            Algorithm3.FreeEnergy("", "GGAGCGAAAGCCC", "", "");
            // GC/GC -3.3; bulge A 3.8 + GC/GC -3.3; GC/CG -3.4; hairpin 5.6 - 3.0 - 2.2
            Assert.Equal(-5.8, Algorithm3.hairpinEnergy, 6);
            // The bulge A is the lone 0 at index 2.
            Assert.Equal("1101100001111", Algorithm3.Structure);
        }

        [Fact]
        public void TTailWeightsAndCutAt12()
        {
            // -3.1 + AT -0.9 + 5 TT -0.2 + 4 TT -0.2 * 0.5 + 2 TT -0.2 * 0.01
            Algorithm3.FreeEnergy("", "GGCGAAAGCC", "A", "TTTTTTTTTTTT");
            // Trace: -3.1 - 0.9 - 1.0 - 0.4 - 0.004 = -5.404.
            Assert.Equal(-5.404, Algorithm3.tsEnergy, 6);
            Algorithm3.FreeEnergy("", "GGCGAAAGCC", "A", "TTTTTTTTTTTTGG");
            // Two extra bases after the twelfth leave tsEnergy unchanged.
            Assert.Equal(-5.404, Algorithm3.tsEnergy, 6);
            // freeEnergy equals hairpinEnergy plus tsEnergy here.
            Assert.Equal(-6.3 - 5.404, Algorithm3.freeEnergy, 6);
        }

        [Fact]
        public void TooShortToClose()
        {
            Algorithm3.FreeEnergy("", "GGCC", "", "");
            // The four-base stem GGCC yields 99.9 and no paired bases.
            Assert.Equal(99.9, Algorithm3.hairpinEnergy, 6);
            Assert.Equal("0000", Algorithm3.Structure);
        }
    }
}
